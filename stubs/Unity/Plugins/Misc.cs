// Stand-ins for the small outside plugins: DynamicShadowProjector's parts (settings only, no shadow is
// drawn), NativeShare (the file and texts are handed on and printed), ScreenshotManager (the phone's
// gallery: the file is handed on and printed, and `saved` is set) and iVidCapPro_SampleManager (the
// iOS recorder, never started on Android).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DynamicShadowProjector
{
    public class ShadowTextureRenderer : MonoBehaviour
    {
        public float blurSize;
        public int blurLevel;
    }

    public class DrawTargetObject : MonoBehaviour
    {
        public Transform target;
    }
}

public class NativeShare
{
    /// <summary>What was shared: file, subject, text.</summary>
    public static List<string[]> shared = new List<string[]>();
    string file, subject, text;

    public NativeShare AddFile(string filePath) { file = filePath; return this; }
    public NativeShare SetSubject(string value) { subject = value; return this; }
    public NativeShare SetText(string value) { text = value; return this; }
    public void Share()
    {
        shared.Add(new[] { file, subject, text });
        Console.WriteLine("Share " + file + " | " + subject + " | " + text);
    }
}

public static class ScreenshotManager
{
    public static bool saved;
    /// <summary>Files handed to the gallery.</summary>
    public static List<string> gallery = new List<string>();

    public static IEnumerator SaveExisting(string filePath, bool callback, string message = null, bool share = false, bool isVideo = false)
    {
        gallery.Add(filePath);
        Console.WriteLine("Gallery " + filePath);
        saved = true;
        yield break;
    }
}

public class iVidCapPro_SampleManager : MonoBehaviour
{
    public void Init() { }
    public void DeInit() { }
    public void StartVideoRecording() { }
    public void PrepareingToStopRecording() { }
}
