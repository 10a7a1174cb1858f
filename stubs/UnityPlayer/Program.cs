// Stand-in for the Unity player: loads scene 0, runs frames and reads the user's commands from standard input.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine;

namespace UnityPlayer
{
    /// <summary>
    /// Unlike a Unity player, which runs frames on its own, this program moves the game forward
    /// only through Engine.Step. Between commands the loop steps frames of Engine.FrameStep to keep
    /// pace with wall time, at most ten per pass. Each command also runs its own frames and then
    /// Settle.
    /// </summary>
    public static class Program
    {
        public static TextWriter Out = Console.Out;

        public static int Main(string[] args)
        {
            IPAddress[] ips;
            try { ips = Dns.GetHostAddresses("api.gameserver.example"); } catch { ips = new IPAddress[0]; }
            if (ips.Length == 0 || !IPAddress.IsLoopback(ips[0]))
            {
                Console.Error.WriteLine("api.gameserver.example must resolve to 127.0.0.1: add the line '127.0.0.1 api.gameserver.example' to /etc/hosts");
                return 1;
            }
            Boot();
            var lines = new System.Collections.Concurrent.BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            double ran = 0;
            while (!lines.IsCompleted && !Application.quitRequested)
            {
                string line;
                if (lines.TryTake(out line, 5))
                {
                    try { if (!Command(line)) break; }
                    catch (Exception e) { Out.WriteLine("> " + e.Message); }
                    // Resetting ran to the clock means wall time spent inside a command is
                    // skipped, not made up with extra frames afterwards.
                    ran = clock.Elapsed.TotalSeconds;
                }
                for (int i = 0; i < 10 && ran < clock.Elapsed.TotalSeconds; i++, ran += Engine.FrameStep) Engine.Step();
            }
            return 0;
        }

        // Sets the scene list, loads scene 0 and lets it run.
        public static void Boot()
        {
            Load();
            Settle();
        }

        public static void Load()
        {
            Scenes.Names = SceneTable.Names.ToList();
            Scenes.Builder = SceneTable.Build;
            Scenes.Load(0, Scenes.Names[0]);
            Engine.Step();
        }

        // One command line: call CLASS METHOD [args], press CONTROL [N] (the Nth visible control of that name), hover CONTROL [N] (the mouse over it), tap X Y (a screen point), type CONTROL TEXT, key KEYCODE, wait SECONDS, show, quit.
        public static bool Command(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            if (w[0] == "press" || w[0] == "tap" || w[0] == "type") Input.MouseDown[0] = true; // a finger on the screen
            switch (w[0])
            {
                case "quit": return false;
                case "show": Show(); return true;
                case "wait": Engine.RunFor(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); Settle(); return true;
                case "key":
                    KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                    Input.KeysDown.Add(k);
                    Engine.Step();
                    Input.KeysUp.Add(k);
                    Settle(); return true;
                case "type":
                    dfControl c = w.Length > 1 ? dfControl.FindVisible(w[1]) : null;
                    if (c == null || !c.SetByUser(string.Join(" ", w.Skip(2)))) Out.WriteLine("> no control " + (w.Length > 1 ? w[1] : "") + " to type into");
                    Settle(); return true;
                case "tap":
                    // a device's touch: it begins in one frame and ends in the next, where the mouse button it stands for comes up
                    var at = new Vector2(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture));
                    Input.mousePosition = at;
                    Input.Touches.Clear();
                    Input.Touches.Add(new Touch { position = at, phase = TouchPhase.Began });
                    Engine.Step();
                    Input.Touches[0] = new Touch { position = at, phase = TouchPhase.Ended };
                    Input.MouseUp[0] = true;
                    Engine.Step();
                    Input.Touches.Clear();
                    Settle(); return true;
                case "press":
                case "hover":
                    dfControl b = w.Length > 1 ? dfControl.VisibleControls().Where(x => x.name == w[1]).Skip(w.Length > 2 ? int.Parse(w[2]) : 0).FirstOrDefault() : null;
                    if (b == null || !(w[0] == "press" ? b.DoClick() : b.DoHover())) Out.WriteLine("> no control " + (w.Length > 1 ? w[1] : "") + " to " + w[0]);
                    Settle(); return true;
                case "call":
                    if (w.Length < 3) Out.WriteLine("> call CLASS METHOD [args]");
                    else Call(w[1], w[2], w.Skip(3).ToArray());
                    Settle(); return true;
            }
            Out.WriteLine("> commands: call CLASS METHOD [args], press CONTROL [N], hover CONTROL [N], tap X Y, type CONTROL TEXT, key KEYCODE, wait SECONDS, show, quit");
            return true;
        }

        static void Call(string cls, string method, string[] args)
        {
            Type t = Engine.FindType(cls);
            Component target = t == null ? null : UnityEngine.Object.FindObjectsOfType(t).Cast<Component>().LastOrDefault();
            if (target == null) { Out.WriteLine("> no live " + cls); return; }
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == method && !x.IsGenericMethodDefinition && x.GetParameters().Count(p => !typeof(Delegate).IsAssignableFrom(p.ParameterType)) == args.Length);
            if (m == null) { Out.WriteLine("> " + cls + " has no " + method + " taking " + args.Length + " argument(s)"); return; }
            int i = 0;
            object[] values = m.GetParameters().Select(p => typeof(Delegate).IsAssignableFrom(p.ParameterType) ? Reply(p.ParameterType, cls + "." + method) : Arg(args[i++], p.ParameterType)).ToArray();
            try { m.Invoke(target, values); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
        }

        static object Arg(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        // A callback argument (Action<T>) prints what comes back.
        static Delegate Reply(Type t, string what)
        {
            Type arg = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
            var r = new Replier { what = what };
            return Delegate.CreateDelegate(t, r, typeof(Replier).GetMethod("On").MakeGenericMethod(arg));
        }
        class Replier
        {
            public string what;
            public void On<T>(T data)
            {
                string text;
                try { text = JsonSerializer.Serialize<object>(data, new JsonSerializerOptions { IncludeFields = true }); } catch { text = Convert.ToString(data); }
                Out.WriteLine("> " + what + " replied: " + (data == null ? "null" : data.GetType().Name + " " + text));
            }
        }

        // The screen: every visible control, indented under its parent.
        public static void Show()
        {
            foreach (dfControl c in dfControl.VisibleControls())
            {
                int depth = 0;
                for (dfControl p = c.Parent; p != null; p = p.Parent) depth++;
                string text = c.ShownText;
                Out.WriteLine("> " + new string(' ', depth * 2) + c.name + (string.IsNullOrEmpty(text) ? "" : ": " + text));
            }
        }

        // Runs frames for a second, then on while a server request is in flight, until a second passes quietly.
        public static void Settle()
        {
            var clock = Stopwatch.StartNew();
            Engine.RunFor(1f);
            for (int quiet = 0; quiet < 50 && clock.Elapsed.TotalSeconds < 60 && !Application.quitRequested; )
            {
                bool busy = InFlight();
                Engine.Step();
                if (busy) { quiet = 0; Thread.Sleep(2); } else quiet++;
            }
        }

        static bool InFlight()
        {
            var req = Field(Field(WebController.Instance, "bmWebClient"), "req") as HTTP.Request;
            return req != null && !req.isDone;
        }
        static object Field(object o, string name)
        {
            if (o == null || (o is UnityEngine.Object u && u == null)) return null;
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(o);
        }
    }
}
