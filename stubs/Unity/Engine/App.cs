// Stand-in for the engine's application services: Debug (log lines to standard error), Application
// (platform, data paths under the host's data folder, OpenURL and Quit recorded and printed,
// reachability and permissions as the host's settings), Screen, Resources and Caching.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine("Log: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        /// <summary>The host's data folder: the phone's storage.</summary>
        public static string dataFolder = "data";
        /// <summary>The host's settings for the network and the permissions the user granted.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static List<UserAuthorization> authorizations = new List<UserAuthorization> { UserAuthorization.Microphone };
        /// <summary>What the app asked the phone to do.</summary>
        public static List<string> openedURLs = new List<string>();
        public static bool quitRequested;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string persistentDataPath { get { return Folder("Android/data/app/files"); } }
        public static string temporaryCachePath { get { return Folder("Android/data/app/cache"); } }
        static string Folder(string relative)
        {
            string path = Path.Combine(dataFolder, relative);
            Directory.CreateDirectory(path);
            return path;
        }

        public static bool HasUserAuthorization(UserAuthorization mode) { return authorizations.Contains(mode); }
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation { isDone = true }; }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
            Console.WriteLine("Application.Quit");
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static int sleepTimeout = SleepTimeout.NeverSleep;
    }

    public static class Resources
    {
        /// <summary>The scene's asset folder, set by the host.</summary>
        public static Transform folder;
        public static Object Load(string path)
        {
            Transform t = folder == null ? null : folder.Find(path);
            return t == null ? null : t.gameObject;
        }
    }

    public static class Caching
    {
        public static long maximumAvailableDiskSpace = long.MaxValue;
        public static int expirationDelay = 12960000;
    }
}
