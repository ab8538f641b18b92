// Stand-in for the Unity player loop (engine not available here): UnityEngine.StandIn.Engine is the host's handle on
// frames, scenes, time, input, logs and application events; it drives the lifecycle of every component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Data");
        public static float FrameStep = 1f / 60f;
        public static int ScreenWidth = 640, ScreenHeight = 1136;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static string OperatingSystem = "Android OS 10";  // SystemInfo.operatingSystem: the stand-in device's OS and version
        public static string[] SceneNames = new string[0];
        public static Action<string> SceneBuilder;
        public static bool EchoLog = true;
        public static event Action<string> Logged;
        public static event Action<string> UrlOpened;

        internal static readonly Dictionary<string, int> layerIndex = new Dictionary<string, int>();
        static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        static readonly List<(Action action, double due, int frame)> later = new List<(Action, double, int)>();
        internal static int templateDepth, loadedLevel = -1;
        internal static bool deferring;
        internal static string pendingScene;
        static int componentCounter;

        public static int FrameCount { get; private set; }
        public static IEnumerable<GameObject> SceneRoots => objects.Where(g => !g.destroyed && g.tr.parentT == null).ToList();

        public static void RegisterLayer(int index, string name) { layerIndex[name] = index; }
        public static void SetExecutionOrder(Type type, int order) { executionOrder[type] = order; }
        static int OrderOf(Component c) => executionOrder.TryGetValue(c.GetType(), out int o) ? o : 0;

        public static void SetTouches(params Touch[] touches) { Input.touchList = touches ?? new Touch[0]; }

        public static void Log(string line)
        {
            if (EchoLog) Console.WriteLine(line);
            Logged?.Invoke(line);
        }
        internal static void OpenUrl(string url)
        {
            Log("OpenURL: " + url);
            UrlOpened?.Invoke(url);
        }

        public static void Later(Action action, float seconds = 0f) { later.Add((action, Time.unscaledD + seconds, FrameCount)); }

        // ---- object registry ----
        internal static bool LoadingTemplate => templateDepth > 0;
        internal static int NextComponentIndex() => ++componentCounter;
        internal static void RegisterObject(GameObject g) { if (!g.template) objects.Add(g); }
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed).ToList();
        internal static IEnumerable<T> Live<T>() where T : Component => live.OfType<T>().Where(c => !c.destroyed).ToList();

        internal static void ComponentAdded(Component c)
        {
            if (c.go.template) return;
            live.Add(c);
            RefreshComponent(c);
        }

        // Brings a component's Awake / OnEnable / OnDisable state in line with its object and enabled flag.
        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || c.go.template || c is Transform) return;
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken && !deferring)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Messages.Magic(c, "Awake");
                if (c.destroyed) return;
                active = c.go.activeInHierarchy;
            }
            bool want = active && c.awoken && c.EnabledSelf;
            if (want && !c.isOn)
            {
                c.isOn = true;
                c.EngineEnable();
                if (c is MonoBehaviour) Messages.Magic(c, "OnEnable");
            }
            else if (!want && c.isOn)
            {
                c.isOn = false;
                c.EngineDisable();
                if (c is MonoBehaviour) Messages.Magic(c, "OnDisable");
            }
            if (!active && c is MonoBehaviour mb && mb.coroutines.Count > 0) Coroutines.Stop(mb, r => true);
        }

        // After an object's activity or parent changed: every component below it.
        internal static void Refresh(GameObject g)
        {
            if (g == null || g.template) return;
            foreach (var o in g.Subtree(true).ToList())
                foreach (var c in o.comps.ToList()) RefreshComponent(c);
        }

        static void AwakeAll(IEnumerable<GameObject> roots)
        {
            var comps = roots.SelectMany(r => r.Subtree(true)).SelectMany(o => o.comps).ToList();
            foreach (var c in comps.OrderBy(OrderOf).ToList()) RefreshComponent(c);
        }
        internal static void AwakeClone(GameObject root) { AwakeAll(new[] { root }); }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            pendingDestroy.Add((obj, Time.timeD + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                var all = g.Subtree(true).ToList();
                foreach (var o in all)
                    foreach (var c in o.comps.ToList()) KillComponent(c);
                g.tr.parentT?.children.Remove(g.tr);
                foreach (var o in all) { o.destroyed = true; o.tr.destroyed = true; objects.Remove(o); }
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                KillComponent(c);
                c.go.comps.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (c.isOn)
            {
                c.isOn = false;
                c.EngineDisable();
                if (c is MonoBehaviour) Messages.Magic(c, "OnDisable");
            }
            if (c.awoken && c is MonoBehaviour) Messages.Magic(c, "OnDestroy");
            if (c is MonoBehaviour mb) { Coroutines.Stop(mb, r => true); Invokes.Cancel(mb, null); }
            c.destroyed = true;
            live.Remove(c);
        }

        // ---- scenes ----
        public static void LoadScene(string name)
        {
            foreach (var root in SceneRoots.Where(r => !r.dontDestroy).ToList()) DestroyNow(root);
            loadedLevel = Array.IndexOf(SceneNames, name);
            deferring = true;
            try { SceneBuilder?.Invoke(name); }
            finally { deferring = false; }
            AwakeAll(SceneRoots);
        }

        // ---- frames ----
        static List<MonoBehaviour> Behaviours() => live.OfType<MonoBehaviour>().OrderBy(OrderOf).ToList();

        public static void Frame()
        {
            FrameCount++;
            // Game time advances by a fixed FrameStep, scaled by Time.timeScale, on every frame.
            // This differs from Unity, where deltaTime follows the measured length of each frame.
            Time.delta = FrameStep * Time.timeScale;
            Time.unscaledDelta = FrameStep;
            Time.timeD += Time.delta;
            Time.unscaledD += FrameStep;

            foreach (var l in later.Where(l => l.frame < FrameCount && Time.unscaledD >= l.due - 1e-9).ToList())
            {
                later.Remove(l);
                try { l.action(); } catch (Exception e) { Debug.LogError(e); }
            }

            for (int pass = 0; pass < 10; pass++)
            {
                var starting = Behaviours().Where(b => b.isOn && !b.started).ToList();
                if (starting.Count == 0) break;
                foreach (var b in starting)
                {
                    if (!b.isOn || b.started || b.destroyed) continue;
                    b.started = true;
                    var r = Messages.Magic(b, "Start");
                    if (r is System.Collections.IEnumerator e) Coroutines.Start(b, e, null);
                }
            }

            var updating = Behaviours();
            foreach (var b in updating) if (b.isOn && b.started && !b.destroyed) Messages.Magic(b, "Update");
            Invokes.Pass();
            Coroutines.Pass(false);
            foreach (var b in updating) if (b.isOn && b.started && !b.destroyed) Messages.Magic(b, "LateUpdate");
            Physics.CheckTriggers();
            Coroutines.Pass(true);

            // Scheduled destroys run only after the end-of-frame coroutine pass, so a coroutine
            // resuming after WaitForEndOfFrame still sees objects destroyed this frame. Unity
            // instead destroys them after the Update loop and before rendering, which comes ahead
            // of WaitForEndOfFrame resumes.
            foreach (var d in pendingDestroy.Where(d => Time.timeD >= d.due - 1e-9).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }

            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
        }

        // ---- application events ----
        static void SendAll(string message, object arg)
        {
            foreach (var b in live.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed) Messages.Call(b, message, arg, arg != null);
        }
        public static void ApplicationPause(bool paused) { SendAll("OnApplicationPause", paused); }
        public static void ApplicationFocus(bool focused) { SendAll("OnApplicationFocus", focused); }
        public static void ApplicationQuit()
        {
            SendAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Shutdown()
        {
            // Shutdown only flags objects and components as destroyed and sends no OnDisable or
            // OnDestroy. Unity, by contrast, sends both to live behaviours when the player quits.
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            objects.Clear();
            live.Clear();
            pendingDestroy.Clear();
            later.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Physics.Clear();
            Time.Reset();
            FrameCount = 0;
            Input.touchList = new Touch[0];
            PlayerPrefs.Forget();
            Resources.ClearCache();
            RenderTexture.active = null;
            Social.Active = null;
            pendingScene = null;
            loadedLevel = -1;
            deferring = false;
            templateDepth = 0;
        }
    }
}
