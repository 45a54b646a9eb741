// Stand-in for the engine's player loop: scene loading and waking (Awake), the frame loop at a fixed
// simulated step (Start, Update, Invoke, coroutines and their yield kinds, OnMouseDown, OnRenderImage,
// end of frame, deferred Destroy), Instantiate with the engine's serialized copy, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Time here moves by exactly one fixed step of 1/30 second a frame, so time is always
    /// frameCount times that step. Unity's Time follows the real clock with a varying deltaTime.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitUntil : YieldInstruction
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object waitOn;
        internal int yieldFrame;
        internal float resumeAt;
    }

    /// <summary>The engine's side of the scene: what the host drives.</summary>
    public static class Engine
    {
        /// <summary>Simulated seconds a frame.</summary>
        public const float step = 1f / 30f;
        /// <summary>While true, objects are built without waking, as during a scene load.</summary>
        public static bool loading;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Tuple<MonoBehaviour, MethodInfo, float>> invokes = new List<Tuple<MonoBehaviour, MethodInfo, float>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Live objects of the scene, in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed); } }

        /// <summary>Clears the scene and the engine's state before a new scene is built.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) DestroyTree(g);
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.Reset();
            WWW.Reset();
            HedgehogTeam.EasyTouch.EasyTouch.Reset();
            Application.openedURLs.Clear();
            Application.quitRequested = false;
            ScreenshotManager.gallery.Clear();
            NativeShare.shared.Clear();
        }

        /// <summary>The first active object named by a name or a path ending in PARENT/CHILD; NAME#N takes the N-th.</summary>
        public static GameObject Find(string path)
        {
            int n = 1, hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
            string[] names = path.Split('/');
            return Objects.Where(o =>
            {
                if (!o.activeInHierarchy) return false;
                Transform t = o.transform;
                for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                    if (t == null || t.name != names[i]) return false;
                return true;
            }).Skip(n - 1).FirstOrDefault();
        }

        /// <summary>Ends the scene load: every active object wakes.</summary>
        public static void EndLoad()
        {
            loading = false;
            foreach (GameObject g in objects.ToList()) if (ReferenceEquals(g.transform.m_Parent, null)) Wake(g);
        }

        /// <summary>One frame; events, if given, run where the event system would handle a press.</summary>
        public static void Frame(Action events = null)
        {
            Time.frameCount++;
            Time.deltaTime = step;
            Time.time = (float)(Time.frameCount * (double)step);
            Input.NextFrame();
            WWW.Pump();
            foreach (Touch t in Input.touches.Where(t => t.phase == TouchPhase.Began))
            {
                RaycastHit hit;
                if (Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(t.position), out hit))
                    foreach (MonoBehaviour b in hit.collider.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnMouseDown");
            }
            // Each frame calls Start, Update, Invoke, coroutines and OnRenderImage, but never
            // LateUpdate, FixedUpdate, OnEnable or OnDisable, all of which Unity's player loop
            // also calls.
            foreach (Behaviour b in behaviours.ToList())
                if (!b.destroyed && b.awoken && !b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            Exception failed = null;
            try { if (events != null) events(); }
            catch (Exception e) { failed = e; }
            foreach (Behaviour b in behaviours.ToList())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var inv in invokes.ToList())
                if (Time.time >= inv.Item3 - 1e-4f)
                {
                    invokes.Remove(inv);
                    if (!inv.Item1.destroyed) Call(inv.Item1, inv.Item2);
                }
            foreach (Coroutine c in coroutines.ToList())
                if (Alive(c) && !(c.waitOn is WaitForEndOfFrame) && Ready(c)) Advance(c);
            foreach (Camera cam in objects.SelectMany(o => o.components).OfType<Camera>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToList())
            {
                // Each active camera gives its behaviours a newly made RenderTexture as the
                // source, where Unity passes the image the camera rendered.
                RenderTexture src = new RenderTexture(Screen.width, Screen.height, 24), dest = new RenderTexture(Screen.width, Screen.height, 24);
                foreach (MonoBehaviour b in cam.gameObject.components.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList()) Call(b, "OnRenderImage", src, dest);
            }
            foreach (Coroutine c in coroutines.ToList())
                if (Alive(c) && c.waitOn is WaitForEndOfFrame) Advance(c);
            coroutines.RemoveAll(c => c.done);
            ProcessDestroys();
            if (failed != null) throw failed;
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / step); i++) Frame();
        }

        /// <summary>The app closes: OnApplicationQuit on every awake behaviour.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in behaviours.ToList()) if (!b.destroyed && b.awoken) Call(b, "OnApplicationQuit");
        }

        static bool Alive(Coroutine c)
        {
            if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) c.done = true;
            return !c.done;
        }

        static bool Ready(Coroutine c)
        {
            object w = c.waitOn;
            // WaitForSeconds is tested before the same-frame check below. So WaitForSeconds(0),
            // yielded before the coroutine pass, resumes in that same frame, while Unity waits at
            // least until the next frame.
            if (w is WaitForSeconds) return Time.time >= c.resumeAt - 1e-4f;
            if (w is Coroutine nested) return nested.done;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation op) return op.isDone;
            if (c.yieldFrame >= Time.frameCount) return false;
            if (w is WaitUntil u)
            {
                try { return u.predicate(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return false; }
            }
            return true;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            c.waitOn = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            if (c.waitOn is WaitForSeconds s) c.resumeAt = Time.time + s.seconds;
            if (c.waitOn is IEnumerator nested) c.waitOn = Start(c.owner, nested, null);
        }

        internal static void Wake(GameObject go)
        {
            if (loading || go.destroyed || !go.activeInHierarchy) return;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                if (!b.awoken && !b.destroyed) { b.awoken = true; Call(b, "Awake"); }
            foreach (Transform child in go.transform.m_Children.ToList()) Wake(child.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                methods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a message method if the component has one; an exception is logged and ends only this call.</summary>
        internal static void Call(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m != null) Call(c, m, args);
        }

        static void Call(Component c, MethodInfo m, params object[] args)
        {
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.components.Add(c);
            if (c is Behaviour b) behaviours.Add(b);
            return c;
        }

        static void ProcessDestroys()
        {
            List<Object> list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (Object o in list)
            {
                if (o.destroyed) continue;
                // A GameObject is cut from its parent and destroyed with all its children, and a
                // component other than a Transform is removed. Anything else, a Transform
                // included, is only marked destroyed, whereas Unity refuses to destroy a Transform
                // and logs an error.
                if (o is GameObject g)
                {
                    g.transform.SetParent(null, false);
                    DestroyTree(g);
                }
                else if (o is Component c && !(o is Transform))
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    if (c is Behaviour b) behaviours.Remove(b);
                }
                else o.destroyed = true;
            }
        }

        /// <summary>
        /// Objects and components are only marked destroyed and dropped, with no OnDisable or
        /// OnDestroy call. Unity sends those to the behaviours of an active object it destroys, and
        /// also when a scene is unloaded, as Reset does here.
        /// </summary>
        static void DestroyTree(GameObject g)
        {
            foreach (Transform child in g.transform.m_Children.ToList()) DestroyTree(child.gameObject);
            foreach (Component c in g.components)
            {
                c.destroyed = true;
                if (c is Behaviour b) behaviours.Remove(b);
            }
            g.destroyed = true;
            objects.Remove(g);
        }

        // ---- serialization, as the engine does it for scene fields and Instantiate ----

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) yield return f;
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        /// <summary>Null serialized Lists, arrays, strings, UnityEvents and [Serializable] classes start empty.</summary>
        internal static void FillEmpty(object target, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (IsSerializableClass(t))
                {
                    v = Activator.CreateInstance(t, true);
                    FillEmpty(v, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        static readonly object skip = new object();

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return n;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in list) n.Add(CopyValue(e, map, depth));
                return n;
            }
            // A nested [Serializable] value is copied as its runtime type. Unity serializes such a
            // field by its declared type, so a derived instance in a base-typed field keeps its
            // extra fields here but loses them in Unity.
            if (IsSerializableClass(t) && depth < 10)
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return skip;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map, depth);
                if (v != skip) f.SetValue(dst, v);
            }
        }

        internal static Object Clone(Object original, Transform parent, Tuple<Vector3, Quaternion> pose)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : original is Component comp ? comp.gameObject : null;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            // With a parent, any given pose is ignored and the copy keeps its local pose. Unity's
            // Instantiate with a position, a rotation and a parent places the copy at that world
            // pose.
            if (parent != null) root.transform.SetParent(parent, false);
            else
            {
                root.transform.position = pose != null ? pose.Item1 : source.transform.position;
                root.transform.rotation = pose != null ? pose.Item2 : source.transform.rotation;
            }
            Wake(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, src.transform is RectTransform ? typeof(RectTransform) : typeof(Transform));
            dst.tag = src.tag;
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null)
            {
                dst.transform.m_Parent = parent;
                parent.m_Children.Add(dst.transform);
            }
            foreach (Component c in src.components.Where(c => !(c is Transform))) map[c] = Attach(dst, c.GetType());
            foreach (Transform child in src.transform.m_Children) CopyTree(child.gameObject, dst.transform, map);
            return dst;
        }
    }
}
