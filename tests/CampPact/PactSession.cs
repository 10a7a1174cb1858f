using System;
using System.IO;

namespace Tests.CampPact
{
    public class PactSession : Tests.Start.GameSession
    {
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
