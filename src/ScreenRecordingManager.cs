/*
 * Drives on-device screen recording with a countdown. Awake attaches a platform recorder to the
 * main camera: iVidCapPro_SampleManager on iPhone, AndroidRecordManager on Android. Record swaps
 * the play and stop buttons and starts DelayPlay, which checks microphone permission, starts
 * capture and then the Capturing_Timer countdown. StopRecord runs on user request, on quit, when
 * permission is missing or when the countdown runs out; it tells whichever recorder exists to stop
 * and clears the recording flags. Coroutines are started and stopped by name string, and Unity's
 * StopCoroutine(string) only stops coroutines started that way.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ScreenRecordingManager : MonoBehaviour {

    public Text capturing_timer_text;

    public GameObject Video_Capturing_Elements;
    public GameObject UI;
    public GameObject other_elements;
    public GameObject MainMenuButton;
    public Transform landscape_Pivot_Stop_Butoton;
    public Transform portrait_Pivot_Stop_Butoton;
    public Transform Stop_Button_Transf;
    public GameObject VideoPlayButton;
    public GameObject VideoStopButton;



    /// <summary>
    /// Only one of these is created, depending on the platform; both stay null elsewhere, and each
    /// call site checks for null before using them.
    /// </summary>
    private AndroidRecordManager        android_record_manager;
	private iVidCapPro_SampleManager    i_Vid_Cap_Pro_SampleManager;


    /// <summary>
    /// Static, so every instance shares it; Awake resets it to false, and it is true only from when
    /// the countdown starts until a stop is prepared.
    /// </summary>
    [HideInInspector]
    public static bool inRecordingProcess = false;
    [HideInInspector]
    public bool         is_recording;
    /// <summary>
    /// Countdown length in minutes; a value of 0 is rewritten to 1 when the timer starts.
    /// </summary>
    public int          Record_Max_Time_minutes;


    DeviceOrientation orientationBeforStartingRecord;
    /// <summary>
    /// Both the focus and the pause callbacks set this; DelayPlay waits for it to clear after the
    /// microphone prompt has taken focus from the app.
    /// </summary>
    bool applicationIsPaused = false;
    void OnApplicationFocus(bool hasFocus)
    {
        applicationIsPaused = !hasFocus;
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        applicationIsPaused = pauseStatus;
    }

    /// <summary>
    /// Camera.main must exist here, or adding the recorder component throws.
    /// </summary>
    public void Awake()
    {        
        i_Vid_Cap_Pro_SampleManager = null;
        android_record_manager = null;     
        inRecordingProcess = false;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            i_Vid_Cap_Pro_SampleManager = Camera.main.gameObject.AddComponent<iVidCapPro_SampleManager>();
            i_Vid_Cap_Pro_SampleManager.Init();
            Debug.Log("Initilaize iOS Screen Recording ");
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            android_record_manager = Camera.main.gameObject.AddComponent<AndroidRecordManager>();
            android_record_manager.Init();
            Debug.Log("Initilaize Android Screen Recording ");
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log("Screen Record Function Is Not Working On Windows Editor");
        }
    }

    /// <summary>
    /// The iOS recorder gets its own DeInit before its component is destroyed; the Android one is
    /// destroyed directly.
    /// </summary>
    public void DeInit()
    {

        if (android_record_manager != null)
        {
            Destroy(android_record_manager);
        }

        if (i_Vid_Cap_Pro_SampleManager != null)
        {
            i_Vid_Cap_Pro_SampleManager.DeInit();
            Destroy(i_Vid_Cap_Pro_SampleManager);
        }

    }

    private void OnApplicationQuit()
    {
        // An active capture is told to stop before the app exits.
        if (is_recording)
        {           
            StopRecord();
        }
    }

    /// <summary>
    /// The buttons switch at once; the actual start is deferred to DelayPlay, which first waits for
    /// the end of the frame.
    /// </summary>
    public void Record()
    {
        VideoPlayButton.SetActive(false);
        VideoStopButton.SetActive(true);
        is_recording = true;
        StartCoroutine("DelayPlay");
    }

    IEnumerator DelayPlay()
    {       
        yield return new WaitForEndOfFrame();
         
        if (Application.platform == RuntimePlatform.IPhonePlayer )
        {       
            // After the request returns, the coroutine waits until the app is active again before
            // checking the permission a second time.
            if (!Application.HasUserAuthorization(UserAuthorization.Microphone))
            {
                yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
                yield return new WaitForEndOfFrame();
                yield return new WaitUntil(()=> !applicationIsPaused);
                yield return new WaitForEndOfFrame(); //just for stability
            }
            if (Application.HasUserAuthorization(UserAuthorization.Microphone))
            {
                // Recreated here if no component exists, for example after DeInit.
                if (i_Vid_Cap_Pro_SampleManager == null)
                {
                    i_Vid_Cap_Pro_SampleManager = Camera.main.gameObject.AddComponent<iVidCapPro_SampleManager>();
                    i_Vid_Cap_Pro_SampleManager.Init();
                    yield return new WaitForEndOfFrame();
                    Debug.Log("Initilaize iOS Screen Recording ");
                }

                if (i_Vid_Cap_Pro_SampleManager != null)
                {
                    i_Vid_Cap_Pro_SampleManager.StartVideoRecording();
                }
            }   
        }
        
        if (Application.platform == RuntimePlatform.Android)
        {
            // No permission request is made on Android; without microphone access no recorder is
            // created, capture does not start, and the check below stops the recording.
            if (android_record_manager == null && Application.HasUserAuthorization(UserAuthorization.Microphone))
            {
                android_record_manager = Camera.main.gameObject.AddComponent<AndroidRecordManager>();
                android_record_manager.Init();
            }
            yield return new WaitForEndOfFrame();
            if (android_record_manager != null)
            {
                android_record_manager.StartCapturing();
            }
            Debug.Log("Initilaize Android Screen Recording ");
        }

        // Runs on every platform: missing microphone access undoes Record, hides the capture
        // elements and restores the main UI instead of starting the countdown.
        if ( !Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            StopRecord();
            Video_Capturing_Elements.SetActive(false);
            UI.SetActive(true);
            other_elements.SetActive(true);
            MainMenuButton.SetActive(true);
            yield break;
        }        
        StartCoroutine("Capturing_Timer");
        inRecordingProcess = true;
    }

    /// <summary>
    /// The buttons switch back at once; stopping the recorders and resetting the flags happens in
    /// PreperForStopRecordiOSVideo, which handles both iOS and Android.
    /// </summary>
    public void StopRecord()
    {
        VideoStopButton.SetActive(false);
        VideoPlayButton.SetActive(true);
        Debug.Log("Call Stop Record");
        StopCoroutine("CheckScreeOrientChange");
        StartCoroutine("PreperForStopRecordiOSVideo");
    }

    /// <summary>
    /// Stops whichever recorder exists, clears is_recording and inRecordingProcess and halts the
    /// countdown, then waits until the screen is portrait (height greater than width) before
    /// ending.
    /// </summary>
    IEnumerator PreperForStopRecordiOSVideo()
    {        
        if (i_Vid_Cap_Pro_SampleManager != null)
        {
            i_Vid_Cap_Pro_SampleManager.PrepareingToStopRecording();
        }
        
        if (android_record_manager!= null)
        {
            android_record_manager.StopCapturing();
        }

        is_recording = false;
        StopCoroutine("Capturing_Timer");
        inRecordingProcess = false;
        yield return new WaitForEndOfFrame();
        yield return new WaitUntil(()=> Screen.height > Screen.width);        
    }
  
    IEnumerator Capturing_Timer()
    {
        // For example, 0 becomes 1, so the countdown lasts at least one minute.
        Record_Max_Time_minutes = Record_Max_Time_minutes == 0 ? 1 : Record_Max_Time_minutes;
        float mili_seconds = 60f;
        float seconds = 60f;
        int minutes = Record_Max_Time_minutes;

        float timerStep = 0.05f;
        // 1/0.05 gives 20 steps per second, so deltaMiliSec = 60/20 = 3; mili_seconds falls by 3
        // each step and returns to 60 once it reaches zero.
        float deltaMiliSec = 60f/(1/timerStep);
        float delta_secondes = 0;

        // With Record_Max_Time_minutes = 2, minutes starts at 1, drops to 0 after 60 counted
        // seconds and to -1 after 120, which triggers the stop.
        minutes--;
        string minutes_txt, seconds_txt;
        while (minutes >= 0)
        {
            yield return new WaitForSeconds(timerStep);
            mili_seconds = mili_seconds <= 0 ? 60 : mili_seconds - deltaMiliSec;
            delta_secondes += timerStep;

            // About twenty 0.05 s steps make one counted second; the accumulator is zeroed rather
            // than reduced, so any fraction beyond 1 is dropped.
            if (delta_secondes>= 1)
            {              
                seconds--;
                // When seconds reaches 0 it wraps to 60 and one minute is taken off, so each
                // minute is 60 counted seconds.
                if (seconds <= 0)
                {
                    minutes--;
                    seconds = 60;
                }
                delta_secondes = 0;                
            }

            // Pads single digits to two, so 5 becomes "05".
            minutes_txt = minutes < 10 ? "0" + minutes : minutes + "";
            seconds_txt = seconds < 10 ? "0" + seconds : seconds + "";
            capturing_timer_text.text = minutes_txt + ":" + seconds_txt;

            //---Auto Stop Recording After The Given "Max Time"---//
            if (minutes < 0)
            {
                // As on the permission failure path, the hidden UI comes back with the main menu button.
                StopRecord();
                Video_Capturing_Elements.SetActive(false);
                UI.SetActive(true);
                other_elements.SetActive(true);
                MainMenuButton.SetActive(true);
                yield break;
            }
        }       
    }


}
