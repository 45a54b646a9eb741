using System.Collections;
using UnityEngine;

/// <summary>
/// One catalogue product as the server sends it. The picture is not serialized; it is downloaded
/// once the list is made from JSON.
/// </summary>
[System.Serializable]
public class Item
{
    public int id;
    public string name;
    public string description;
    public string product_id;
    public float price;
    public string surface;
    public string color;
    public float width;
    public float height;
    public float depth;
    public int brand_id;
    public string image_url;
    public string order_url;
    public string android_metadata_url;
    public int android_metadata_version;
    [System.NonSerialized]
    public Texture2D texture;

    public IEnumerator LoadTexture()
    {
        WWW www = new WWW(image_url);
        yield return www;
        if (www.error == null)
        {
            texture = www.texture;
        }
    }
}

[System.Serializable]
public class ItemJsonStruct
{
    public Item[] items;

    public static ItemJsonStruct CreateFromJSON(string jsonString)
    {
        ItemJsonStruct result = JsonUtility.FromJson<ItemJsonStruct>(jsonString);
        foreach (Item i in result.items)
        {
            RequestMaker.Instance.StartCoroutine(i.LoadTexture());
        }
        return result;
    }
}
