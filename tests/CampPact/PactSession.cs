using System;
using System.Linq;
using System.Reflection;

namespace Tests.CampPact
{
    // Leaves the static options and the salvation match as they were, for the tests that follow.
    public class PactSession : Tests.Start.GameSession, IDisposable
    {
        /// <summary>
        /// Every public static bool and float on GameCore is treated as an option, because static
        /// fields outlive a test.
        /// </summary>
        static readonly FieldInfo[] options = typeof(GameCore).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(bool) || f.FieldType == typeof(float)).ToArray();
        /// <summary>
        /// Captured when the test instance is built, before the test runs.
        /// </summary>
        readonly object[] saved = options.Select(f => f.GetValue(null)).ToArray();

        public void Dispose()
        {
            // Dispose runs after each test, putting every option back.
            for (int i = 0; i < options.Length; i++) options[i].SetValue(null, saved[i]);
            // Cleared because V3 sets a salvation match.
            GameMgr.salvation = null;
        }
    }
}
