// Stand-in for the Unity engine (Application, scenes, Debug, PlayerPrefs, Screen, SystemInfo, QualitySettings, Handheld, Input): written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    // Scenes: the host fills Names (build index -> scene name) and Builder, which is called with (index, name)
    // once the objects of the old scene are destroyed, to create the new scene's objects; their Awake/OnEnable
    // run after Builder returns (Engine.Batch), Start on the next frame.
    public static class Scenes
    {
        public static List<string> Names = new List<string>();
        public static Action<int, string> Builder;
        internal static int loaded = -1;
        internal static string loadedName = "";
        static int pendingIndex = -2, pendingFrames;
        static string pendingName;
        static AsyncOperation pendingOp;

        internal static void Request(int index, string name, AsyncOperation op)
        {
            if (name == null) name = index >= 0 && index < Names.Count ? Names[index] : "";
            if (index < -1) index = Names.IndexOf(name);
            pendingIndex = index; pendingName = name; pendingOp = op; pendingFrames = op == null ? 0 : 3;
        }
        internal static bool pending { get { return pendingIndex > -2; } }
        internal static void ProcessPending()
        {
            if (!pending) return;
            if (pendingOp != null && pendingFrames > 0) { pendingFrames--; pendingOp.prog = 0.9f * (3 - pendingFrames) / 3f; return; }
            if (pendingOp != null && !pendingOp.allowSceneActivation) return;
            int index = pendingIndex; string name = pendingName; AsyncOperation op = pendingOp;
            pendingIndex = -2; pendingOp = null;
            Load(index, name);
            if (op != null) op.done = true;
        }
        // Loads at once (the host may call it outside a frame).
        public static void Load(int index, string name)
        {
            foreach (GameObject g in Engine.objects.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.keep) Engine.DestroyNow(g);
            loaded = index; loadedName = name ?? "";
            if (Builder != null) Engine.Batch(() => Builder(index, loadedName));
            Engine.SendToAll("OnLevelWasLoaded", index);
        }
        internal static void Reset() { loaded = -1; loadedName = ""; pendingIndex = -2; pendingOp = null; }
    }

    // Blank stand-ins for what a scene or an asset would have held.
    public static class Placeholder
    {
        public static Object Make(Type type, string name)
        {
            if (type == null || type == typeof(Object)) type = typeof(GameObject);
            if (type.IsAbstract) return null;
            Engine.buildingAsset = true;
            try
            {
                if (type == typeof(GameObject)) return new GameObject(name);
                if (typeof(Component).IsAssignableFrom(type))
                {
                    var g = new GameObject(name);
                    g.SetActive(false);
                    return g.AddComponent(type);
                }
            }
            finally { Engine.buildingAsset = false; }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) { var so = ScriptableObject.CreateInstance(type); so.name = name; return so; }
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        // Fills every null serialised field of c that holds a UnityEngine.Object (arrays and lists become empty), then as a scene load (Copier.Init).
        public static void Fill(Component c)
        {
            foreach (FieldInfo f in Copier.Fields(c.GetType(), false))
            {
                if (f.GetValue(c) is object v && !(v is Object o && o.destroyed)) continue;
                Type t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t)) f.SetValue(c, Make(t, f.Name));
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            }
            Copier.Init(c, 0);
        }
        public static void FillAll(GameObject root)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>(true)) if (!(c is Transform)) Fill(c);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at Android here, whereas Unity reports the platform the player actually runs on;
        /// the host may assign another value.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static bool isPlaying = true;
        public static bool runInBackground;
        public static int targetFrameRate = -1;
        public static bool quitRequested;
        public static string RunFolder = Path.Combine(Directory.GetCurrentDirectory(), ".run");

        static string Dir(string sub) { string d = Path.Combine(RunFolder, sub); Directory.CreateDirectory(d); return d; }
        /// <summary>
        /// Here this is a "persistent" folder under RunFolder, created on each read, instead of
        /// Unity's per-platform user data folder.
        /// </summary>
        public static string persistentDataPath { get { return Dir("persistent"); } }

        public static string loadedLevelName { get { return Scenes.loadedName; } }
        public static bool isLoadingLevel { get { return Scenes.pending; } }
        public static void LoadLevel(int index) { Scenes.Request(index, null, null); }
        /// <summary>
        /// Unlike Unity, progress follows no real loading here. It rises by a fixed 0.3 per frame
        /// to 0.9 over three frames, and the scene loads on the fourth frame's end if
        /// allowSceneActivation is true.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(int index) { var op = new AsyncOperation(); Scenes.Request(index, null, op); return op; }
        /// <summary>
        /// A name missing from Scenes.Names still loads here, with index -1, whereas Unity logs an
        /// error and loads nothing.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); Scenes.Request(-2, name, op); return op; }

        /// <summary>
        /// Only prints the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        /// <summary>
        /// Only sets quitRequested for the host to read; Unity shuts the player down.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    // Kept in <Application.persistentDataPath>/playerprefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string loadedFrom;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, string> Data
        {
            get
            {
                string p = FilePath;
                if (data == null || loadedFrom != p)
                {
                    loadedFrom = p;
                    data = File.Exists(p) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(p)) : new Dictionary<string, string>();
                }
                return data;
            }
        }
        /// <summary>
        /// Every Set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string key, string v) { Data[key] = v; Save(); }
        static string Get(string key, char kind) { string v; return Data.TryGetValue(key, out v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
        public static void SetInt(string key, int value) { Set(key, "i:" + value); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed identifier, the same on every run, where Unity gives one per device.
        /// </summary>
        public static string deviceUniqueIdentifier = "0123456789abcdef0123456789abcdef";
        public static string graphicsDeviceName = "StandIn GPU";
        public static int graphicsDeviceVendorID = 0;
        public static int graphicsShaderLevel = 30;
        public static int processorCount = Environment.ProcessorCount;
        public static bool supportsShadows = true;
    }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
        public static int vSyncCount = 1;
    }

    public static class Handheld
    {
        /// <summary>
        /// Prints a line instead of vibrating the device.
        /// </summary>
        public static void Vibrate() { Console.WriteLine("Handheld.Vibrate"); }
    }

    // Reads nothing by default; the host sets keys, mouse and touches before a frame (KeysDown/KeysUp/MouseDown/MouseUp clear after it).
    public static class Input
    {
        public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();
        public static bool[] MouseDown = new bool[3], MouseUp = new bool[3];
        public static List<Touch> Touches = new List<Touch>();
        public static Vector3 mousePosition;
        public static string[] Joysticks = new string[0];
        internal static void EndFrame() { KeysDown.Clear(); KeysUp.Clear(); Array.Clear(MouseDown, 0, 3); Array.Clear(MouseUp, 0, 3); }

        public static bool anyKeyDown { get { return KeysDown.Count > 0 || Array.IndexOf(MouseDown, true) >= 0; } }

        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return KeysUp.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return MouseUp[button]; }
        public static int touchCount { get { return Touches.Count; } }
        public static Touch[] touches { get { return Touches.ToArray(); } }
        public static Touch GetTouch(int index) { return Touches[index]; }
        public static string[] GetJoystickNames() { return Joysticks; }
    }
}
