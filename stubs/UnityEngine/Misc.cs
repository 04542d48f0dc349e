// Stand-in for Unity's Application, Screen, SleepTimeout, Input, KeyCode and Debug (engine).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // Unity gives a fixed path for each platform; here the path comes from the
                // PERSISTENT_DATA_PATH variable or ./PlayerData, and the folder is created on
                // every read.
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "./PlayerData";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Always Android, whatever machine runs this; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static bool isEditor => false;

        // Settable here so a host can play offline.
        public static NetworkReachability internetReachability { get; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Broadcast("OnApplicationQuit", null, true);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    // Host input: PressKey and Touch take effect for the next frame only.
    public static class Input
    {
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static Vector3? nextTouch;
        static bool touching;

        public static Vector3 mousePosition { get; private set; }

        public static void PressKey(KeyCode key) => nextKeys.Add(key);

        public static void Touch(Vector3 screenPos) => nextTouch = screenPos;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && touching;

        internal static void BeginFrame()
        {
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
            if (nextTouch != null)
            {
                touching = true;
                mousePosition = nextTouch.Value;
                nextTouch = null;
            }
        }

        internal static void EndFrame()
        {
            keys.Clear();
            touching = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}
