// Stand-in for the engine's Input: the touches the host queues, one set a frame, with the mouse
// simulated from the first finger as on a phone; the back key; gyroscope and orientation settings.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public int tapCount;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled;
    }

    public static class Input
    {
        static Queue<Touch[]> queued = new Queue<Touch[]>();
        static Touch[] current = new Touch[0];
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
        static Vector3 mouse;
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;

        /// <summary>Touches for one coming frame.</summary>
        public static void Enqueue(params Touch[] frame) { queued.Enqueue(frame); }
        public static int Queued { get { return queued.Count; } }
        /// <summary>A key held during the next frame.</summary>
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        internal static void NextFrame()
        {
            current = queued.Count > 0 ? queued.Dequeue() : new Touch[0];
            keys = nextKeys;
            nextKeys = new HashSet<KeyCode>();
            if (current.Length > 0) mouse = current[0].position;
        }

        internal static void Reset()
        {
            queued.Clear();
            current = new Touch[0];
            keys.Clear();
        }

        public static Touch[] touches { get { return current.ToArray(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && current.Length > 0 && current[0].phase != TouchPhase.Ended; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && current.Length > 0 && current[0].phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && current.Length > 0 && current[0].phase == TouchPhase.Ended; }
        /// <summary>"Mouse X": the first finger's sideways movement this frame at the default sensitivity of 0.1.</summary>
        public static float GetAxis(string axisName)
        {
            return current.Length == 0 || axisName != "Mouse X" ? 0 : current[0].deltaPosition.x * 0.1f;
        }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    }
}
