using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Tests.CampPact
{
    // Leaves the static options and the salvation match as they were, for the tests that follow.
    public class PactSession : Tests.Start.GameSession, IDisposable
    {
        static readonly FieldInfo[] options = typeof(GameCore).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(bool) || f.FieldType == typeof(float)).ToArray();
        readonly object[] saved = options.Select(f => f.GetValue(null)).ToArray();

        public void Dispose()
        {
            for (int i = 0; i < options.Length; i++) options[i].SetValue(null, saved[i]);
            GameMgr.salvation = null;
        }

        // What the program printed to standard output (Debug.Log, the stand-ins' reports) while the commands ran.
        protected string Printed(params string[] commands)
        {
            var old = Console.Out;
            var w = new StringWriter();
            Console.SetOut(w);
            try { Do(commands); } finally { Console.SetOut(old); }
            return w.ToString();
        }
    }
}
