// Stand-in for the HedgehogTeam.EasyTouch touch library (replaced, own code): an EasyTouch component
// turns the frame's touches into double taps, one-finger drags that start on a collider and
// two-finger twists, with the picked object from a ray of camera 0 (the main camera when none was
// added); QuickDrag moves its own object with the finger on its axes, QuickTwist turns it about its
// axis; QuickTap and QuickSwipe hold their settings.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public GameObject pickedObject;
        public Vector2 position, deltaPosition;
        /// <summary>Degrees the fingers turned this frame, counter-clockwise on the screen.</summary>
        public float twistAngle;
    }

    public class EasyTouch : MonoBehaviour
    {
        public delegate void GestureHandler(Gesture gesture);
        public static event GestureHandler On_DoubleTap, On_Drag, On_DragEnd, On_Twist, On_TwistEnd;
        static List<Camera> cameras = new List<Camera>();

        public static Camera GetCamera(int index) { return index < cameras.Count ? cameras[index] : null; }
        /// <summary>
        /// The guiCamera flag is dropped and every camera goes into one list; the real EasyTouch
        /// keeps the flag with the camera to mark it as a GUI camera.
        /// </summary>
        public static void AddCamera(Camera cam, bool guiCamera) { cameras.Add(cam); }

        internal static void Reset()
        {
            On_DoubleTap = On_Drag = On_DragEnd = On_Twist = On_TwistEnd = null;
            cameras.Clear();
        }

        GameObject picked;
        bool moving;
        float angle;

        static Camera PickCamera { get { return GetCamera(0) ?? Camera.main; } }
        static GameObject Pick(Vector2 position)
        {
            RaycastHit hit;
            return PickCamera != null && Physics.Raycast(PickCamera.ScreenPointToRay(position), out hit) ? hit.collider.gameObject : null;
        }

        void Update()
        {
            Touch[] t = Input.touches;
            if (t.Length == 1) OneFinger(t[0]);
            else if (t.Length == 2) TwoFingers(t[0], t[1]);
        }

        void OneFinger(Touch f)
        {
            Gesture g = new Gesture { pickedObject = picked, position = f.position, deltaPosition = f.deltaPosition };
            if (f.phase == TouchPhase.Began)
            {
                picked = Pick(f.position);
                moving = false;
            }
            else if (f.phase == TouchPhase.Moved && picked != null)
            {
                moving = true;
                foreach (QuickDrag d in picked.GetComponents<QuickDrag>()) d.Move(PickCamera, g);
                if (On_Drag != null) On_Drag(g);
            }
            else if (f.phase == TouchPhase.Ended)
            {
                if (moving && picked != null) { if (On_DragEnd != null) On_DragEnd(g); }
                else if (f.tapCount >= 2 && On_DoubleTap != null) On_DoubleTap(new Gesture { pickedObject = Pick(f.position), position = f.position });
                picked = null;
                moving = false;
            }
        }

        void TwoFingers(Touch a, Touch b)
        {
            Vector2 centre = (a.position + b.position) / 2f, d = b.position - a.position;
            float now = Mathf.Rad2Deg * (float)System.Math.Atan2(d.y, d.x);
            Gesture g = new Gesture { pickedObject = picked, position = centre, twistAngle = Mathf.Repeat(now - angle + 180f, 360f) - 180f };
            if (a.phase == TouchPhase.Began || b.phase == TouchPhase.Began)
            {
                picked = Pick(centre);
                moving = false;
            }
            else if (a.phase == TouchPhase.Ended || b.phase == TouchPhase.Ended)
            {
                if (moving && On_TwistEnd != null) On_TwistEnd(g);
                picked = null;
                moving = false;
            }
            else
            {
                moving = true;
                if (picked != null) foreach (QuickTwist q in picked.GetComponents<QuickTwist>()) q.Turn(g);
                if (On_Twist != null) On_Twist(g);
            }
            angle = now;
        }
    }

    public class QuickBase : MonoBehaviour
    {
        public enum DirectAction { None, Rotate, RotateLocal, Translate, TranslateLocal, Scale }
        public enum AffectedAxesAction { X, Y, Z, XY, XZ, YZ, XYZ }
        public bool isMultiTouch, is2Finger, enableSimpleAction, resetPhysic;
        public DirectAction directAction;
        public AffectedAxesAction axesAction;

        internal Vector3 Axes
        {
            get
            {
                string a = axesAction.ToString();
                return new Vector3(a.Contains("X") ? 1 : 0, a.Contains("Y") ? 1 : 0, a.Contains("Z") ? 1 : 0);
            }
        }
    }

    public class QuickTap : QuickBase
    {
        public enum ActionTriggering { Simple_Tap, Double_Tap }
        public ActionTriggering actionTriggering;
    }

    public class QuickSwipe : QuickBase { }

    public class QuickDrag : QuickBase
    {
        public bool isOnTouch, isStopOncollisionEnter;
        public float sensibility;

        /// <summary>Follows the finger on the plane through the object that holds the moving axes.</summary>
        internal void Move(Camera cam, Gesture g)
        {
            if (!isActiveAndEnabled || cam == null) return;
            Vector3 axes = Axes, normal = axes.y == 0 ? Vector3.up : axes.z == 0 ? Vector3.forward : axes.x == 0 ? Vector3.right : -cam.transform.forward;
            Vector3 from = OnPlane(cam.ScreenPointToRay(g.position - g.deltaPosition), normal), to = OnPlane(cam.ScreenPointToRay(g.position), normal);
            transform.position += Vector3.Scale(to - from, axes);
        }

        Vector3 OnPlane(Ray ray, Vector3 normal)
        {
            float t = Vector3.Dot(transform.position - ray.origin, normal) / Vector3.Dot(ray.direction, normal);
            return ray.GetPoint(t);
        }
    }

    public class QuickTwist : QuickBase
    {
        public bool isGestureOnMe;

        internal void Turn(Gesture g)
        {
            if (isActiveAndEnabled) transform.Rotate(Axes * -g.twistAngle, directAction == DirectAction.RotateLocal ? Space.Self : Space.World);
        }
    }
}
