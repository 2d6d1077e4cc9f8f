// Stands in for UnityEngine.Application: data folders (set by the host), platform facts, OpenURL (logged), Quit,
// the old additive level loads and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string persistentPath = Path.Combine(Path.GetTempPath(), "TorreDor", "persistent");

        public static event LogCallback logMessageReceived;

        // The folder for saved data (PlayerPrefs, caches); the host sets it, it is created on use.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set
            {
                persistentPath = value;
                PlayerPrefs.Unload();
            }
        }

        static string dataFolder;

        // The game's data folder; unless the host sets it, the folder holding Resources.root.
        public static string dataPath
        {
            get { return dataFolder ?? Path.GetDirectoryName(Path.GetFullPath(Resources.root).TrimEnd('/', '\\')); }
            set { dataFolder = value; }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static string version { get; set; } = "1.0.0";

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        // Sends OnApplicationQuit, saves PlayerPrefs and sets Engine.quitRequested.
        public static void Quit()
        {
            Engine.Quit();
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.LoadScene(name, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return new AsyncOperation(() => Engine.DoLoadScene(name, true));
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }
}
