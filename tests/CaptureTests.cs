/*
 * Drives photo and video capture through TestHost scripts of waits, clicks, calls and settings. It
 * then checks the scene, the files under the host's data folder, and static records such as
 * ScreenshotManager.gallery and NativeShare.shared. Each test builds its own host in a using
 * block, so disposal ends that run. Tests that change the static Screen, Input or Console state
 * put it back in finally blocks, so later tests start from a 1080x1920 portrait screen and the
 * normal console.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CaptureTests
{
    [Fact]
    public void ShotHidesTheUIForTheCaptureAndShowsThePreview()
    {
        using (TestHost t = new TestHost())
        {
            // Every test begins with a short wait, so the scene has run some frames before the
            // first action.
            t.Run("wait 0.1");
            Screenshot.instance.TakeAShot();
            // Right after TakeAShot the bottom bar is gone. After one frame's worth of wait (0.033
            // s at 30 frames a second) it is back beside a 1080x1920 preview, so the UI is hidden
            // only for the capture itself.
            Assert.Null(t.Find("bottom"));
            t.Run("wait 0.033");
            Assert.NotNull(t.Find("bottom"));
            Assert.Contains("imageAfterScreenShot picture 1080x1920", t.Run("show UI_AfterScreenShot"));
            // Discard closes the preview and adds nothing to the gallery.
            t.Run("click UI_AfterScreenShot/Discard", "wait 0.1");
            Assert.Null(t.Find("UI_AfterScreenShot"));
            Assert.Empty(ScreenshotManager.gallery);
        }
    }

    [Fact]
    public void SaveWritesAJpegIntoTheGalleryFolder()
    {
        using (TestHost t = new TestHost())
        {
            t.Run("wait 0.1", "call Screenshot.Screenshot.TakeAShot", "click UI_AfterScreenShot/Save", "wait 0.1");
            // Single fails unless exactly one file was written to DCIM/Interiar. Its first two
            // bytes must be the JPEG start-of-image marker FF D8, and the same path must be the
            // only gallery entry.
            string file = Directory.GetFiles(Path.Combine(t.Data, "DCIM", "Interiar")).Single();
            Assert.StartsWith("Photo_", Path.GetFileName(file));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(file).Take(2));
            Assert.Equal(Path.GetFullPath(file), Path.GetFullPath(ScreenshotManager.gallery.Single()));
            Assert.Equal(file, Path.GetFullPath(Screenshot.instance.lastSavedPath));
        }
    }

    [Fact]
    public void ShareSendsThePictureOncePerShot()
    {
        using (TestHost t = new TestHost())
        {
            // Share is clicked and then called once more before the three-second wait, yet only
            // one entry may reach NativeShare.shared. That entry holds the file path, a title and
            // a text, and the file under the temporary cache path must start with the PNG
            // signature 89 'P' 'N' 'G'.
            t.Run("wait 0.1", "call Screenshot.Screenshot.TakeAShot", "click UI_AfterScreenShot/Share", "call Screenshot.Screenshot.Share", "wait 3");
            Assert.Null(t.Find("UI_AfterScreenShot"));
            string file = Path.Combine(Application.temporaryCachePath, "shared img.png");
            Assert.Equal(new[] { file, "InteriAR", "#InteriAR!" }, NativeShare.shared.Single());
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
            // A further Share with no new shot sends nothing, while a new shot allows sharing
            // again and gives a second entry.
            t.Run("call Screenshot.Screenshot.Share", "wait 3");
            Assert.Single(NativeShare.shared);
            t.Run("call Screenshot.Screenshot.TakeAShot", "click UI_AfterScreenShot/Share", "wait 3");
            Assert.Equal(2, NativeShare.shared.Count);
        }
    }

    /// <summary>
    /// Returns the only .mp4 directly in DCIM; Single throws if a test leaves none or several.
    /// </summary>
    static string Video(TestHost t) { return Directory.GetFiles(Path.Combine(t.Data, "DCIM"), "*.mp4").Single(); }

    [Fact]
    public void RecordingCapturesFramesUntilStoppedAndTheVideoReachesTheGallery()
    {
        using (TestHost t = new TestHost())
        {
            // Starting a recording swaps the play button for the stop button and hides the bottom
            // bar until the recording stops.
            t.Run("wait 0.1", "click VideoPlayButton");
            Assert.Null(t.Find("VideoPlayButton"));
            Assert.NotNull(t.Find("VideoStopButton"));
            Assert.Null(t.Find("bottom"));
            Assert.Contains("capturing_timer_text \"00:59\"", t.Run("wait 2", "show Video_Capturing_Elements"));
            Assert.True(AndroidRecordManager.Instance.isRunning);
            Assert.True(ScreenRecordingManager.inRecordingProcess);
            t.Run("click VideoStopButton");
            Assert.False(AndroidRecordManager.Instance.isRunning);
            Assert.NotNull(t.Find("VideoPlayButton"));
            Assert.NotNull(t.Find("bottom"));
            Assert.Null(t.Find("Video_Capturing_Elements"));
            // The video file here is text describing the recording. Splitting "video 720x1280 30
            // fps 10000 bps N" on spaces puts N at index 6, and two seconds at 30 frames a second
            // gives about 60, hence the range 58 to 61.
            string video = File.ReadAllText(Video(t));
            Assert.StartsWith("video 720x1280 30 fps 10000 bps ", video);
            Assert.InRange(int.Parse(video.Split(' ')[6]), 58, 61);
            // The video joins the gallery only after a later wait, not at the moment recording
            // stops.
            Assert.Empty(ScreenshotManager.gallery);
            t.Run("wait 0.6");
            Assert.Equal(Video(t), ScreenshotManager.gallery.Single());
        }
    }

    [Fact]
    public void RecordingStopsByItselfAfterTheLongestTime()
    {
        using (TestHost t = new TestHost())
        {
            // The timer counts a second every 20 waits of 0.05 s; at 30 frames a second each wait takes two frames.
            t.Run("wait 0.1", "click VideoPlayButton", "wait 79");
            // By the rate above, one timer second lasts 20 × 2 = 40 frames, about 1.33 s. So 79 s
            // is about 59 timer seconds and the recording still runs, while 6 s more reaches about
            // 64 and the recording has ended by itself, with the whole UI restored.
            Assert.True(AndroidRecordManager.Instance.isRunning);
            t.Run("wait 6");
            Assert.False(AndroidRecordManager.Instance.isRunning);
            Assert.NotNull(t.Find("VideoPlayButton"));
            Assert.NotNull(t.Find("bottom"));
            Assert.NotNull(t.Find("other_elements"));
            Assert.NotNull(t.Find("MainMenuButton"));
            Assert.Null(t.Find("Video_Capturing_Elements"));
            // A new recording can start after the automatic stop.
            t.Run("click VideoPlayButton");
            Assert.NotNull(t.Find("Video_Capturing_Elements"));
        }
    }

    [Fact]
    public void WithoutTheMicrophoneRecordingStopsAndTheUIComesBack()
    {
        using (TestHost t = new TestHost())
        {
            // With the microphone setting off, the recording does not stay running. MainMenuButton
            // is hidden by hand first, so the test shows that the UI restore switches it back on.
            t.Run("wait 0.1", "setting microphone false");
            Engine.Find("MainMenuButton").SetActive(false);
            t.Run("click VideoPlayButton", "wait 0.1");
            Assert.False(AndroidRecordManager.Instance.isRunning);
            Assert.False(ScreenRecordingManager.inRecordingProcess);
            Assert.NotNull(t.Find("VideoPlayButton"));
            Assert.NotNull(t.Find("MainMenuButton"));
            Assert.Null(t.Find("Video_Capturing_Elements"));
        }
    }

    [Fact]
    public void CancelDeletesTheVideo()
    {
        using (TestHost t = new TestHost())
        {
            // Cancle leaves no .mp4 behind, Save afterwards returns an empty string, and nothing
            // reaches the gallery even after waiting.
            t.Run("wait 0.1", "click VideoPlayButton", "wait 1", "call ARCamera.AndroidRecordManager.Cancle");
            Assert.Empty(Directory.GetFiles(Path.Combine(t.Data, "DCIM"), "*.mp4"));
            Assert.Equal("", AndroidRecordManager.Instance.Save());
            t.Run("wait 4");
            Assert.Empty(ScreenshotManager.gallery);
        }
    }

    [Fact]
    public void ARecorderAddedAgainAfterDeInitRecordsWithTheVideoSettings()
    {
        using (TestHost t = new TestHost())
        {
            // After DeInit, a new recording still uses 720x1280, 30 fps and 10000 bps.
            t.Run("wait 0.1", "call ScreenRecordingManager.ScreenRecordingManager.DeInit", "wait 0.1", "click VideoPlayButton", "wait 0.5", "click VideoStopButton");
            Assert.StartsWith("video 720x1280 30 fps 10000 bps ", File.ReadAllText(Video(t)));
        }
    }

    /// <summary>
    /// The output keeps a 720 short side and scales the long side by the screen ratio: 1080x2160
    /// gives 720 × 2160 / 1080 = 1440. Landscape swaps the pair, giving 1280x720.
    /// </summary>
    [Theory]
    [InlineData(DeviceOrientation.Portrait, 1080, 1920, "720x1280")]
    [InlineData(DeviceOrientation.LandscapeLeft, 1080, 1920, "1280x720")]
    [InlineData(DeviceOrientation.Portrait, 1080, 2160, "720x1440")]
    public void VideoSizeFollowsTheScreenRatioAndOrientation(DeviceOrientation orientation, int width, int height, string size)
    {
        // Screen and Input are static, so these values are set before the host is built and reset
        // in finally to the defaults every other test assumes.
        Screen.width = width;
        Screen.height = height;
        Input.deviceOrientation = orientation;
        try
        {
            using (TestHost t = new TestHost())
            {
                t.Run("wait 0.1", "click VideoPlayButton", "wait 0.5", "click VideoStopButton");
                Assert.StartsWith("video " + size + " ", File.ReadAllText(Video(t)));
            }
        }
        finally
        {
            Screen.width = 1080;
            Screen.height = 1920;
            Input.deviceOrientation = DeviceOrientation.Portrait;
        }
    }

    [Fact]
    public void SessionErrorShowsAToastAndQuitsHalfASecondLater()
    {
        // The toast is expected on standard output, so Console.Out is captured here and restored
        // in finally even if an assertion fails.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            using (TestHost t = new TestHost())
            {
                t.Run("wait 0.1", "setting session ErrorPermissionNotGranted", "wait 0.1");
                Assert.Contains("Toast Camera permission is needed to run this application.", printed.ToString());
                // 0.1 s after the error no quit has been requested; after 0.5 s more, one has.
                Assert.False(Application.quitRequested);
                t.Run("wait 0.5");
                Assert.True(Application.quitRequested);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
