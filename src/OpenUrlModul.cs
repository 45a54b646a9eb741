/*
 * Opens a URL through Application.OpenURL, either on demand or once in Start when openOnAwake is
 * set.
 */
using UnityEngine;

public class OpenUrlModul : MonoBehaviour
{
    public bool openOnAwake;
    public string Url;

    public void Start()
    {
        if(openOnAwake == true)
        {
            OpenURL(Url);
        }
    }
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
