// Stand-in for the engine's Android Java bridge (AndroidJNI, AndroidJNIHelper, jvalue,
// AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable): a small table of the Java classes the
// scripts name, written in C#. The video class keeps what it is given; the device's encoder is not
// rebuilt, so stopCapturing writes a file that describes the recording.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public struct jvalue
    {
        public int i;
        public IntPtr l;
    }

    public static class AndroidJNI
    {
        static Dictionary<Type, string> classes = new Dictionary<Type, string>
        {
            { typeof(Java.UnityPlayer), "com.unity3d.player.UnityPlayer" },
            { typeof(Java.Toast), "android.widget.Toast" },
            { typeof(Java.Capturing), "com.intel.inde.mp.samples.unity.Capturing" },
        };
        static Dictionary<long, object> refs = new Dictionary<long, object>();
        static long next;

        internal static Type Class(string name) { return classes.FirstOrDefault(c => c.Value == name.Replace('/', '.')).Key; }
        internal static IntPtr Ref(object o)
        {
            if (o == null) return IntPtr.Zero;
            refs[++next] = o;
            return (IntPtr)next;
        }
        internal static object Get(IntPtr p) { return refs.TryGetValue((long)p, out object o) ? o : null; }

        public static IntPtr FindClass(string name) { return Ref(Class(name)); }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig)
        {
            Type t = (Type)Get(clazz);
            // The signature is ignored: a constructor is the first one declared and a method is
            // matched by name alone, whereas JNI resolves both by the signature.
            return Ref(name == "<init>" ? (MethodBase)t.GetConstructors().FirstOrDefault() : t.GetMethod(name, BindingFlags.Public | BindingFlags.Instance));
        }
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { return Ref(((Type)Get(clazz)).GetMethod(name, BindingFlags.Public | BindingFlags.Static)); }
        public static IntPtr NewStringUTF(string s) { return Ref(s); }
        public static IntPtr NewGlobalRef(IntPtr obj) { return Ref(Get(obj)); }
        public static void DeleteLocalRef(IntPtr obj) { refs.Remove((long)obj); }
        public static void DeleteGlobalRef(IntPtr obj) { refs.Remove((long)obj); }

        static object[] Args(MethodBase m, jvalue[] args)
        {
            // Only int and object arguments are read from the jvalues, whereas real JNI also
            // carries the other primitive kinds.
            return m.GetParameters().Select((p, k) => p.ParameterType == typeof(int) ? args[k].i : Get(args[k].l)).ToArray();
        }
        public static IntPtr NewObject(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            ConstructorInfo c = (ConstructorInfo)Get(methodID);
            return Ref(c.Invoke(Args(c, args)));
        }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            MethodInfo m = (MethodInfo)Get(methodID);
            m.Invoke(Get(obj), Args(m, args));
        }
        public static string CallStaticStringMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            MethodInfo m = (MethodInfo)Get(methodID);
            return (string)m.Invoke(null, Args(m, args));
        }
    }

    public static class AndroidJNIHelper
    {
        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            return args.Select(a => a is int n ? new jvalue { i = n } : new jvalue { l = AndroidJNI.Ref(a is AndroidJavaObject j ? j.instance : a) }).ToArray();
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal object instance;
        internal Type type;

        static object[] Unwrap(object[] args) { return args.Select(a => a is AndroidJavaObject j ? j.instance : a).ToArray(); }
        static T Wrap<T>(object result) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject { instance = result, type = result.GetType() } : (T)result; }

        public void Call(string methodName, params object[] args) { type.GetMethod(methodName).Invoke(instance, Unwrap(args)); }
        public T GetStatic<T>(string fieldName) { return Wrap<T>(type.GetField(fieldName).GetValue(null)); }
        public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(type.GetMethod(methodName).Invoke(null, Unwrap(args))); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { type = AndroidJNI.Class(className); }
    }
}

namespace UnityEngine.Java
{
    /// <summary>The app's activity.</summary>
    public class UnityPlayer
    {
        public static UnityPlayer currentActivity = new UnityPlayer();
        /// <summary>
        /// Runs the runnable at once on the calling thread, whereas Android queues it for the UI
        /// thread unless it is already called from there.
        /// </summary>
        public void runOnUiThread(AndroidJavaRunnable runnable) { runnable(); }
    }

    public class Toast
    {
        string text;
        public static Toast makeText(UnityPlayer context, string text, int duration) { return new Toast { text = text }; }
        /// <summary>
        /// Writes the text to the console instead of showing it on screen.
        /// </summary>
        public void show() { Console.WriteLine("Toast " + text); }
    }

    /// <summary>The video capture class that AndroidRecordManager drives.</summary>
    public class Capturing
    {
        int width, height, frameRate, bitRate, frames;
        string path;
        public Capturing(UnityPlayer context, int width, int height) { this.width = width; this.height = height; }
        public static string getDirectoryDCIM()
        {
            string dir = Path.Combine(Application.dataFolder, "DCIM") + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }
        public void initCapturing(int width, int height, int frameRate, int bitRate)
        {
            this.width = width;
            this.height = height;
            this.frameRate = frameRate;
            this.bitRate = bitRate;
        }
        public void startCapturing(string path)
        {
            this.path = path;
            frames = 0;
        }
        public void captureFrame(int textureID) { frames++; }
        public void stopCapturing()
        {
            File.WriteAllText(path, "video " + width + "x" + height + " " + frameRate + " fps " + bitRate + " bps " + frames + " frames\n");
        }
    }
}
