/*
 * Captures the screen into a texture, previews it, and saves or shares it. TakeAShot hides the
 * listed UI objects, reads the finished frame into texture and the RawImage, then shows the
 * after-shot panel. SaveAfterScreeShot writes that texture as a JPG to a platform-specific path
 * and hands the path to ScreenshotManager.SaveExisting. Share encodes the same texture as a PNG in
 * the temporary cache and passes it to NativeShare. The texture field is the state every path
 * shares, so a shot must be taken before saving or sharing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public class Screenshot : MonoBehaviour    
{
    [HideInInspector]
    public string lastSavedPath;

    public RawImage imageAfterScreenShot;
    public Texture2D texture;
    public Animator anim;
    public GameObject[] uiGameobject;
    public GameObject UI_AfterScreenShot;
    /// <summary>
    /// Start sets this to the instance that ran, for access from other scripts.
    /// </summary>
    public static Screenshot instance;

    public bool screenShot;

    /// <summary>
    /// Blocks repeated Share calls; only TakeAShot clears it, so each shot can be shared once.
    /// </summary>
    private bool in_sharing_process;

    void Start()
    {
        instance = this;
    }

    public void DeleteTexture()
    {
        // Frees the captured texture shown in the preview.
        DestroyObject(imageAfterScreenShot.texture);
    }

    public void uiGameObectSetactive(bool active)
    {
        for (int a = 0; a < uiGameobject.Length; a++)
        {
            uiGameobject[a].SetActive(active);
        }
    }

    public void Init()
    {
    }

    public void TakeAShot()
    {
        lastSavedPath = null;
        in_sharing_process = false;
        StartCoroutine(TakeScreenshot());
    }

    private IEnumerator TakeScreenshot()
    {      
        // The listed UI is hidden first so it is not part of the capture.
        uiGameObectSetactive(false);

        //Wait for screenshot to finish rendering
        yield return new WaitForEndOfFrame();
        //Create a texture the size of the screen, RGB24 format

        texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        //Read the screen buffer and save it to the texture

        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        //Apply the texture

        texture.Apply();
        // Shown at once in the preview; the same texture is later encoded for saving and sharing.
        imageAfterScreenShot.texture = texture;

        Debug.Log("Screen SHOOOT");
        // A pending double tap from ARController is consumed here and recorded in screenShot.
        if (ARController.Instance.doubleTap)
        {
            screenShot = true;
            ARController.Instance.doubleTap = false;
        }

        UI_AfterScreenShot.SetActive(true);
        uiGameObectSetactive(true);
    }

    public void SaveAfterScreeShot()
    {
        SaveMarker(texture);
    }

    public void Share()
    {
        if (in_sharing_process)
        {
            return;
        }

        in_sharing_process = true;
        StartCoroutine("SaveAndShare");
    }


    private IEnumerator SaveAndShare()
    {
        Debug.Log("StartSAve");
        Save(false);

        float timeoutTimer = 0;
        float deltaTime = 0.05f;
        // Cleared before polling so that a flag left from an earlier save cannot end the wait
        // early.
        ScreenshotManager.saved = false;
        // Ends once the saved file exists and the flag is set, or after about 2 s (40 steps of
        // 0.05 s); sharing goes ahead either way.
        while (!File.Exists(lastSavedPath) || !ScreenshotManager.saved)
        {
            yield return new WaitForSeconds(deltaTime);
            timeoutTimer += deltaTime;

            if (timeoutTimer >= 2)
                break;
        }

        // The shared copy is a PNG of the in-memory texture under a fixed name, overwritten on
        // each share, not the saved JPG.
        string filePath = Path.Combine(Application.temporaryCachePath, "shared img.png");
        File.WriteAllBytes(filePath, texture.EncodeToPNG());

        new NativeShare().AddFile( filePath ).SetSubject("InteriAR").SetText("#InteriAR!").Share();
        Discard();
    }

    public void SaveMarker(Texture2D markerImage)
    {
        StartCoroutine(SaveAssetImage(markerImage));
    }

    /// <summary>
    /// Only hides the after-shot panel.
    /// </summary>
    public void Save(bool showCallbackMessage = true)
    {
       Discard();
    }

    public void Discard()
    {
        UI_AfterScreenShot.SetActive(false);
    }

   
	public void ImageSaved( string message )
	{
	}

    //generorated marker textures
    private IEnumerator SaveAssetImage(Texture2D texture, bool showCallbackMessage = true)
    {
        string fileName = "Photo";
        // The timestamp holds day, month, two-digit year, hour, minute and second in local time,
        // so two saves within the same second get the same name and the second overwrites the
        // first.
        string date = DateTime.Now.ToString("ddMMyyHHmmss");
        string screenshotFilename = fileName + "_" + date + ".jpg";
        string path;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Climbs four directories up from persistentDataPath into a DCIM/Interiar folder,
            // which is created if it is missing.
            string relativePath = "/../../../../DCIM/Interiar/" + screenshotFilename;

            path = Application.persistentDataPath + relativePath;
            string directoryPath = Path.GetDirectoryName(path);
            Debug.Log("media " + directoryPath);
            Debug.Log(path);
            Debug.Log(relativePath);
            Debug.Log("is there a directory" + Directory.Exists(directoryPath));
            if (!Directory.Exists(directoryPath))
            {
                Debug.Log("direcsist");
                Directory.CreateDirectory(directoryPath);
                Debug.Log("direcsist");
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            path = Application.persistentDataPath + "/" + screenshotFilename;
        }
        else
        {
            // On other platforms the bare name resolves against the process's current directory.
            path = screenshotFilename;
        }

        byte[] bytes = texture.EncodeToJPG();
        System.IO.File.WriteAllBytes(path, bytes);

        //Wait for end frame

        yield return new WaitForEndOfFrame();
        //Save the screenshotFilePath variable : this case we mention the lastest save image path	
        lastSavedPath = path;
        // lastSavedPath is set only after the write and one frame, and SaveAndShare polls for that
        // file; the path then goes to ScreenshotManager.SaveExisting.
        StartCoroutine(ScreenshotManager.SaveExisting(path, showCallbackMessage));
    }

}
