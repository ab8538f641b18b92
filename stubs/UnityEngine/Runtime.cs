// Stand-in for UnityEngine's runtime statics (engine not available here): Time, Input/Touch, Screen, Application, SystemInfo, Debug, LayerMask.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        internal static float delta = 1f / 60f, unscaledDelta = 1f / 60f;
        static float scale = 1f;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledD;
        public static float deltaTime => delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        internal static void Reset() { timeD = unscaledD = 0; delta = unscaledDelta = Engine.FrameStep; scale = 1f; }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];
    }

    public static class Screen
    {
        public static int width => Engine.ScreenWidth;
        public static int height => Engine.ScreenHeight;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => Engine.DataPath;
        public static string persistentDataPath
        {
            get { if (!string.IsNullOrEmpty(Engine.PersistentDataPath)) Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
        }
        public static SystemLanguage systemLanguage => Engine.SystemLanguage;
        public static void OpenURL(string url) { Engine.OpenUrl(url); }
        public static int loadedLevel => Engine.loadedLevel;
        public static void LoadLevel(string name) { Engine.pendingScene = name; }
        public static void LoadLevel(int index) { Engine.pendingScene = Engine.SceneNames[index]; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Gives the host's machine name, not the hardware model that Unity reports.
        /// </summary>
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => Engine.OperatingSystem;
        /// <summary>
        /// Reports, in MB, the memory that the .NET garbage collector may use. A process or
        /// container limit can make this smaller than the installed RAM that Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Engine.Log("ERROR: " + message); }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => Engine.layerIndex.TryGetValue(layerName ?? "", out int i) ? i : -1;
    }
}
