/*
 * Records the rendered scene to an MP4 on Android by handing each camera frame's native texture to
 * a Java Capturing object through raw JNI calls. StartCapturing builds that object and its method
 * IDs through SetUpJavaClasses. It then sends the size, frame rate and bit rate, and after that
 * the output path. While isRunning is true, OnRenderImage passes frames to CaptureFrame at the set
 * frame rate. StopCapturing ends the recording and starts a coroutine that waits for the file and
 * hands it to ScreenshotManager, while Cancle stops the recording, deletes the file and releases
 * the Java references. Init sets the video size and the static Instance.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AndroidRecordManager : MonoBehaviour
{

    /// <summary>
    /// JNI method IDs of the Java Capturing class, shared by all instances; SetUpJavaClasses looks
    /// them up again on each call, and DeInit leaves them as they are.
    /// </summary>
    static private IntPtr constructorMethodID = IntPtr.Zero;
    static private IntPtr initCapturingMethodID = IntPtr.Zero;
    static private IntPtr startCapturingMethodID = IntPtr.Zero;
    static private IntPtr captureFrameMethodID = IntPtr.Zero;
    static private IntPtr stopCapturingMethodID = IntPtr.Zero;
    static private IntPtr getDirectoryDCIMMethodID = IntPtr.Zero;

    /// <summary>
    /// Inspector defaults. Init replaces the bit rate, frame rate and height, and StartCapturing
    /// sends width and height swapped for landscape.
    /// </summary>
    public int videoWidth = 720;
    public int videoHeight = 1094;
    public int videoFrameRate = 15;
    public int videoBitRate = 30000;

    /// <summary>
    /// Prefix of each output file name, followed by a timestamp and .mp4.
    /// </summary>
    private string fileName = "ArSceneCapturing";

    /// <summary>
    /// Directory string returned by the Java getDirectoryDCIM call.
    /// </summary>
    private string videoDir;
    /// <summary>
    /// Full path of the current recording. The save coroutine waits for this file, and Cancle
    /// clears it to mark the recording as discarded.
    /// </summary>
    private string videoFullDir;
    /// <summary>
    /// Both are in seconds since StartCapturing; a frame is captured once the elapsed time reaches
    /// nextCaptureTime.
    /// </summary>
    private float startTime;
    private float nextCaptureTime;
    /// <summary>
    /// Global JNI reference to the Capturing object, or zero when none exists; calls into it are
    /// skipped while it is zero.
    /// </summary>
    IntPtr capturingObject = System.IntPtr.Zero;
    AndroidJavaObject playerActivityContext = null;
    public static AndroidRecordManager Instance;
    public bool isRunning { get; private set; }

    /// <summary>
    /// Set when a save coroutine starts and reset only by StartCapturing, so a recording is saved
    /// at most once however often StopCapturing runs.
    /// </summary>
    private bool in_saving_process = false;

    public void DeInit()
    {


        // FindClass returns a local reference, so it is released with DeleteLocalRef.
        IntPtr classID = AndroidJNI.FindClass("com/intel/inde/mp/samples/unity/Capturing");
        if (classID != IntPtr.Zero)
        {
            AndroidJNI.DeleteLocalRef(classID);
        }

        // The activity wrapper is disposed and the global reference deleted, so repeated starts do
        // not pile up Java references; zeroing capturingObject makes later calls skip the Java
        // side.
        if (playerActivityContext != null)
        {
            playerActivityContext.Dispose();
            playerActivityContext = null;
        }
        if (capturingObject != IntPtr.Zero)
        {
            AndroidJNI.DeleteGlobalRef(capturingObject);
        }
        capturingObject = System.IntPtr.Zero;
    }
    public void Init()
    {

        // The inspector values for bit rate and frame rate are replaced here.
        this.videoBitRate = 10000;
        this.videoFrameRate = 30;

        if (Screen.width >= 1080)
            this.videoHeight = 1080;
        else
            this.videoHeight = Screen.width;

        float frameRatio = (float)Screen.height / Screen.width;

        // The height actually used is the width times the screen aspect: 720 on a 1080 by 1920
        // screen gives 720 × 1.7778 = 1280.
        this.videoHeight = (int)(this.videoWidth * frameRatio);


        Debug.Log("videoWidth = " + this.videoWidth + "Video Height = " + this.videoHeight);
        Instance = this;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // The image is copied to the destination first, so the screen still shows the scene when
        // not recording or between captures.
        Graphics.Blit(src, dest);

        if (isRunning == false)
        {
            return;
        }

        // The elapsed time since StartCapturing is compared with the next due time; at 30 fps
        // frames go at 0, 0.033, 0.067 s and so on.
        float currentTime = Time.time - startTime;
        if (currentTime < nextCaptureTime)
        {
            return;
        }

        CaptureFrame(src.GetNativeTexturePtr().ToInt32());

        // Only one interval is added per capture, so after a slow frame the following frames
        // capture back to back until the schedule is met again.
        nextCaptureTime += 1.0f / videoFrameRate;

    }


    /// <summary>
    /// Rebuilds the Java side for a new recording: it gets the Unity activity, looks up the
    /// Capturing method IDs, reads the DCIM directory and creates a Capturing object for the screen
    /// size. On a missing method or a failed construction it logs and returns with capturingObject
    /// zero, which makes StartCapturing stop. In the editor no Java work is done.
    /// </summary>
    private void SetUpJavaClasses()
    {
        if (Application.isEditor == false)
        {
            // The activity and the Capturing object of an earlier start are released first.
            DeInit();
            using (AndroidJavaClass playerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                playerActivityContext = playerActivity.GetStatic<AndroidJavaObject>("currentActivity");
            }

            IntPtr classID = AndroidJNI.FindClass("com/intel/inde/mp/samples/unity/Capturing");

            // JNI signature of a constructor taking a Context and two ints, here the activity and
            // the screen width and height.
            constructorMethodID = AndroidJNI.GetMethodID(classID, "<init>", "(Landroid/content/Context;II)V");
            if (constructorMethodID == IntPtr.Zero)
            {
                Debug.LogError("Can't find Capturing constructor.");
                AndroidJNI.DeleteLocalRef(classID);
                return;
            }

            // Four ints, sent by StartCapturing as width, height, frame rate and bit rate.
            initCapturingMethodID = AndroidJNI.GetMethodID(classID, "initCapturing", "(IIII)V");
            if (initCapturingMethodID == IntPtr.Zero)
            {
                Debug.LogError("Can't find initCapturing() method.");
                AndroidJNI.DeleteLocalRef(classID);
                return;
            }

            startCapturingMethodID = AndroidJNI.GetMethodID(classID, "startCapturing", "(Ljava/lang/String;)V");
            if (startCapturingMethodID == IntPtr.Zero)
            {
                Debug.LogError("Can't find startCapturing() method.");
                AndroidJNI.DeleteLocalRef(classID);
                return;
            }

            captureFrameMethodID = AndroidJNI.GetMethodID(classID, "captureFrame", "(I)V");
            if (captureFrameMethodID == IntPtr.Zero)
            {
                Debug.LogError("Can't find captureFrame() method.");
                AndroidJNI.DeleteLocalRef(classID);
                return;
            }

            stopCapturingMethodID = AndroidJNI.GetMethodID(classID, "stopCapturing", "()V");
            if (stopCapturingMethodID == IntPtr.Zero)
            {
                Debug.LogError("Can't find stopCapturingMethodID() method.");
                AndroidJNI.DeleteLocalRef(classID);
                return;
            }

            getDirectoryDCIMMethodID = AndroidJNI.GetStaticMethodID(classID, "getDirectoryDCIM", "()Ljava/lang/String;");
            jvalue[] jniVarDCIM = new jvalue[0];
            this.videoDir = AndroidJNI.CallStaticStringMethod(classID, getDirectoryDCIMMethodID, jniVarDCIM);

            jvalue[] param = AndroidJNIHelper.CreateJNIArgArray(new object[] { playerActivityContext, Screen.width, Screen.height });
            IntPtr classInstance = AndroidJNI.NewObject(classID, constructorMethodID, param);
            if (classInstance == IntPtr.Zero)
            {
                Debug.LogError("--- Can't create Capturing object.");
                AndroidJNI.DeleteLocalRef(classID);
                return;
            }
            // The local reference is promoted to a global one so the object stays valid across
            // later frames and calls, and the local one is then freed.
            this.capturingObject = AndroidJNI.NewGlobalRef(classInstance);
            AndroidJNI.DeleteLocalRef(classInstance);

            AndroidJNI.DeleteLocalRef(classID);

        }

        // Recording only begins once StartCapturing sets isRunning after sending the path.
        this.isRunning = false;
        Debug.Log("--- videoFrameRate = " + this.videoFrameRate);
        Debug.Log("--- 1.0f / videoFrameRate = " + (1.0f / videoFrameRate));
    }


    //here we send a message to the java bridge to start capturing.
    public void StartCapturing()
    {
        this.SetUpJavaClasses();
        if (this.capturingObject == IntPtr.Zero)
        {
            return;
        }
        in_saving_process = false;


        Debug.Log("Start Recording");


        // Arguments for initCapturing in its order: width, height, frame rate, bit rate.
        jvalue[] param = new jvalue[4];
        // Portrait, or an orientation that is neither landscape (Unknown, FaceUp...) on a portrait
        // screen, keeps width and height; landscape swaps them.
        if (Input.deviceOrientation == DeviceOrientation.Portrait || (Input.deviceOrientation != DeviceOrientation.LandscapeLeft && Input.deviceOrientation != DeviceOrientation.LandscapeRight && Screen.height > Screen.width))
        {
            param[0].i = this.videoWidth;
            param[1].i = this.videoHeight;
            Debug.Log("Start Protrait Recording 0 = " + param[0].i +" 1 " + param[1].i);
        }
        else
        {
            param[0].i = this.videoHeight;
            param[1].i = this.videoWidth;
            Debug.Log("Start Landscape Recording 0 = " + param[0].i + " 1 " + param[1].i);
        }
        param[2].i = this.videoFrameRate;
        param[3].i = this.videoBitRate;
        AndroidJNI.CallVoidMethod(this.capturingObject, initCapturingMethodID, param);

        DateTime now = DateTime.Now;

        // The name is the prefix plus day, month, two-digit year, 12-hour hour, minutes, seconds
        // and milliseconds.
        string path = this.fileName + now.ToString("ddMMyyhhmmssfff") + ".mp4";

        jvalue[] param2 = new jvalue[1];
        // The path string is created as a JNI local reference and freed right after startCapturing
        // returns.
        param2[0].l = AndroidJNI.NewStringUTF(this.videoDir + path);
        // Kept for Save, Cancle and the save coroutine.
        this.videoFullDir = Path.Combine(this.videoDir, path);
        AndroidJNI.CallVoidMethod(this.capturingObject, startCapturingMethodID, param2);
        AndroidJNI.DeleteLocalRef(param2[0].l);

        this.startTime = Time.time;
        // Zero makes the first rendered frame after this be captured at once.
        this.nextCaptureTime = 0;
        this.isRunning = true;
    }

    /// <summary>
    /// Sends the render source's native texture handle, narrowed to an int, to the Java
    /// captureFrame method.
    /// </summary>
    private void CaptureFrame(int textureID)
    {
        if (this.capturingObject == IntPtr.Zero)
        {
            return;
        }
        jvalue[] param = new jvalue[1];
        param[0].i = textureID;
        AndroidJNI.CallVoidMethod(this.capturingObject, captureFrameMethodID, param);
    }

    /// <summary>
    /// Returns the path of the latest recording: null before any start, and empty after Cancle.
    /// </summary>
    public string Save()
    {
        return videoFullDir;
    }

    /// <summary>
    /// A running recording is stopped before its file is deleted and the Java objects are released.
    /// </summary>
    public void Cancle()
    {
        if (isRunning)
        {
            StopCapturing();
        }
        if (File.Exists(videoFullDir))
        {
            File.Delete(videoFullDir);
        }
        videoFullDir = string.Empty;
        DeInit();
    }

    //Here we send a message to the java bridge to stop capturing the frame.
    public void StopCapturing()
    {

        // isRunning is cleared before the Java stop, so OnRenderImage sends no further frames.
        this.isRunning = false;

        Debug.Log("Stop Recording");

        StartCoroutine("ForseDisablePleaseHolder");
        if (this.capturingObject == IntPtr.Zero)
        {
            return;
        }
        jvalue[] param = new jvalue[0];
        AndroidJNI.CallVoidMethod(this.capturingObject, stopCapturingMethodID, param);

        // in_saving_process keeps a second StopCapturing from starting another save for the same
        // recording.
        if (!in_saving_process)
        {
            StartCoroutine(SavingTheVideo());
        }
    }

    IEnumerator ForseDisablePleaseHolder()
    {
        yield return new WaitUntil(() => Screen.height > Screen.width);
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(5);
    }

    /// <summary>
    /// Waits for the recorder to write the file, then passes it to ScreenshotManager.SaveExisting.
    /// The path is copied at the start, so after a later Cancle clears videoFullDir it is still
    /// available for deletion.
    /// </summary>
    IEnumerator SavingTheVideo()
    {
        in_saving_process = true;
        string path = this.videoFullDir;

        Debug.Log("Starting Save The Captured Video");

        float Time_Out = 3;
        float timer = 0;

        yield return new WaitForSeconds(0.5f);


        // Polls every 0.5 s while timer is at most 3, which makes seven polls. Counting the first
        // 0.5 s wait, it gives up after 4 s in all and goes on even if the file never appeared.
        while (timer <= Time_Out && !File.Exists(path))
        {
            yield return new WaitForSeconds(0.5f);
            timer += 0.5f;
        }

        // Cancle clears videoFullDir: a file the recorder finished late is deleted, not saved.
        if (string.IsNullOrEmpty(this.videoFullDir))
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            yield break;
        }

        Debug.Log("File Path = " + path);

        StartCoroutine(ScreenshotManager.SaveExisting(path, true, "YEEEEEEEEEEES", false, true));
    }


}
