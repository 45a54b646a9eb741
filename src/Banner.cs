/*
 * Describes banners read from the server's JSON and fetches each banner's picture in the
 * background as soon as the list is parsed. texture and isDone come from that download, not from
 * the JSON.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Banner
{
    public int id;
    public string name;
    public string image_url;
    [System.NonSerialized]
    public bool isDone;
    [System.NonSerialized]
    public Texture2D texture;

    /// <summary>
    /// isDone is set whether or not the picture arrived, so RequestMaker.LoadBanner never waits for a
    /// failed one.
    /// </summary>
    public IEnumerator LoadTexture()
    {
        WWW www = new WWW(image_url);
        yield return www;
        if (www.error == null)
        {
            texture = www.texture;
        }
        isDone = true;
    }
}

[System.Serializable]
public class BannerJsonStruct
{
    public Banner[] banners;

    public static BannerJsonStruct CreateFromJSON(string jsonString)
    {
        BannerJsonStruct result = JsonUtility.FromJson<BannerJsonStruct>(jsonString);
        foreach (Banner b in result.banners)
        {
            // The downloads run as coroutines on RequestMaker's instance, so that instance must
            // already exist. The result is returned before any picture has arrived.
            RequestMaker.Instance.StartCoroutine(b.LoadTexture());
        }
        return result;
    }
}
