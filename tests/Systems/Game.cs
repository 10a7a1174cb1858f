using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Tests.Systems
{
    // A fresh "device": new run folder (persistent data, PlayerPrefs), no objects, SaveDataMgr without cached readers/writers.
    static class Game
    {
        public static void NewDevice()
        {
            // Each device gets a folder of its own, so no file from an earlier test is seen.
            Application.RunFolder = Path.Combine(Path.GetTempPath(), "systems-" + Guid.NewGuid().ToString("N"));
            Restart();
        }

        // The app is closed and opened again: objects and the static caches go, the files stay.
        public static void Restart()
        {
            Engine.Reset();
            SystemInfo.processorCount = 4; // the test device: GameCore's default options turn the lights on from 4 cores
            // Constants cannot be set and string fields are left alone. Every other static goes to
            // null or its default, so the next load reads the files again.
            foreach (FieldInfo f in typeof(SaveDataMgr).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (!f.IsLiteral && f.FieldType != typeof(string))
                    f.SetValue(null, null);
        }

        public static T Add<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        /// <summary>
        /// done is checked before each step, so a condition that is already true returns with no
        /// step. The result is false once the wall-time limit passes.
        /// </summary>
        public static bool StepUntil(Func<bool> done, float seconds = 10f, int sleep = 5)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                Engine.Step();
                System.Threading.Thread.Sleep(sleep);
            }
            return true;
        }
    }
}
