// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredCheatingDetector, InjectionDetector): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public abstract class DetectorBase : MonoBehaviour
    {
        protected Action onDetected;
        protected volatile bool detected;
        bool reported;

        protected static T Create<T>(Action callback) where T : DetectorBase
        {
            T d = FindObjectOfType<T>();
            if (d == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                d = go.AddComponent<T>();
            }
            d.onDetected = callback;
            d.Begin();
            return d;
        }

        protected virtual void Begin() { }

        void Update()
        {
            if (!detected || reported) return;
            reported = true;
            if (onDetected != null) onDetected();
        }
    }

    public class ObscuredCheatingDetector : DetectorBase
    {
        static ObscuredCheatingDetector instance;

        public static void StartDetection(Action callback) { instance = Create<ObscuredCheatingDetector>(callback); }

        internal static void Detected()
        {
            if (!ReferenceEquals(instance, null)) instance.detected = true;
        }
    }

    public class InjectionDetector : DetectorBase
    {
        HashSet<string> allowed;
        string[] allowedDirs;

        public static void StartDetection(Action callback) { Create<InjectionDetector>(callback); }

        /// <summary>
        /// Allows every assembly already loaded when detection starts, any dynamic one, and any
        /// later one under the app's base directory or the folder two levels above the runtime
        /// library's; the toolkit instead checks loads against a whitelist built in the editor.
        /// </summary>
        protected override void Begin()
        {
            if (allowed != null) return;
            allowed = new HashSet<string>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) allowed.Add(a.FullName);
            string runtime = Path.GetDirectoryName(typeof(object).Assembly.Location);
            allowedDirs = new[] { Dir(AppContext.BaseDirectory), Dir(Path.Combine(runtime, "..", "..")) };
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
        }

        void OnDestroy() { AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoad; }

        static string Dir(string path) { return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar); }

        void OnAssemblyLoad(object sender, AssemblyLoadEventArgs e)
        {
            Assembly a = e.LoadedAssembly;
            if (a.IsDynamic || allowed.Contains(a.FullName)) return;
            string loc = a.Location;
            if (!string.IsNullOrEmpty(loc))
                foreach (string dir in allowedDirs)
                    if (Dir(loc).StartsWith(dir + Path.DirectorySeparatorChar)) return;
            detected = true;
        }
    }
}
