using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Host = UnityPlayer.Program;

namespace Tests.Start
{
    // The player's own start (scene table, frame loop, commands) against the server stand-in on free loopback ports:
    // the base of the tests that run jobs as a user would.
    public class GameSession
    {
        protected static int port;
        static readonly object sync = new object();
        protected List<string> loaded = new List<string>();
        protected StringWriter screen;

        protected static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The listener stops at once so the
            // server can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        protected static void Server()
        {
            // One server is shared by all sessions. A nonzero port means it is already up, and the
            // lock keeps two tests from starting it twice.
            lock (sync)
            {
                if (port != 0) return;
                int p = FreePort(), chat = FreePort();
                string[] args = { "--port", p.ToString(), "--chat-port", chat.ToString(), "--behavior-port", FreePort().ToString() };
                // A background thread does not keep the test process alive. A crash is printed,
                // not thrown on the thread.
                new Thread(() => { try { GameServer.Program.Main(args); } catch (Exception e) { Console.WriteLine(e); } }) { IsBackground = true }.Start();
                // Up to 200 tries 50 ms apart, about 10 seconds, until the game port accepts a
                // connection.
                for (int i = 0; i < 200; i++)
                {
                    // The port is set only once a connection succeeds, so later callers never see
                    // a half-started server.
                    try { using (new TcpClient("127.0.0.1", p)) { port = p; return; } }
                    catch (SocketException) { Thread.Sleep(50); }
                }
                throw new Exception("game server did not start");
            }
        }

        protected static object Field(object o, string name)
        {
            // Reads a field whatever its access. If no such field exists, GetValue is called on
            // null and throws.
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        // Scene 0 on a fresh device (or, given its run folder, on a device that keeps its files); the web client points at
        // the stand-in's port (the code's name resolves only through /etc/hosts).
        protected void Boot(string device, int server_port = 0, string run_folder = null)
        {
            Server();
            Tests.Systems.Game.Restart();
            // A new temporary folder per boot unless one is given, so files from earlier runs are
            // not read.
            Application.RunFolder = run_folder ?? Path.Combine(Path.GetTempPath(), "start-tests", device + "-" + Guid.NewGuid().ToString("N"));
            SystemInfo.deviceUniqueIdentifier = device;
            // Cleared, so no Google Play account is signed in and guest login is the path taken.
            Environment.SetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT", null);
            GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
            Host.Out = screen = new StringWriter();
            Host.Load();
            Action<int, string> build = Scenes.Builder;
            // Records each scene name, then calls the builder that was installed before.
            Scenes.Builder = (i, n) => { loaded.Add(n); build(i, n); };
            object client = Field(WebController.Instance, "bmWebClient");
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, "http://127.0.0.1:" + (server_port == 0 ? port : server_port) + "/game/proxy");
            Host.Settle();
        }

        protected string Do(params string[] commands)
        {
            // Cleared first, so Do returns only what these commands printed.
            screen.GetStringBuilder().Clear();
            foreach (string c in commands) Host.Command(c);
            return screen.ToString();
        }

        // What the program printed to standard output (Debug.Log, the stand-ins' reports) while the commands ran.
        protected string Printed(params string[] commands)
        {
            var old = Console.Out;
            var w = new StringWriter();
            Console.SetOut(w);
            // Standard output is restored even if a command throws.
            try { Do(commands); } finally { Console.SetOut(old); }
            return w.ToString();
        }

        // Asserts that shown holds each of the texts.
        protected static void Shows(string shown, params string[] texts)
        {
            foreach (string t in texts) Assert.Contains(t, shown);
        }

        protected static GameServer.User User(string device)
        {
            // Read under the store's lock. Returns null when no user has this device.
            lock (GameServer.Program.store.sync) return GameServer.Program.store.users.Values.FirstOrDefault(u => u.devices.Contains(device));
        }

        protected static T Server<T>(Func<GameServer.Store, T> read)
        {
            lock (GameServer.Program.store.sync) return read(GameServer.Program.store);
        }

        protected static void Server(Action<GameServer.Store> change)
        {
            lock (GameServer.Program.store.sync) change(GameServer.Program.store);
        }

        protected static GameServer.Character Char(string device)
        {
            // The device must have a user, or reading its character_sn throws.
            return Server(s => s.Char(User(device).character_sn));
        }

        protected void GuestLogin(string device)
        {
            Boot(device);
            Assert.Contains("Name: Guest Login", Do("press guest_login", "show"));
            Do("press OK");
        }

        // A new player with a character, left where character creation ends (the prologue).
        protected void NewPlayer(string device, string name)
        {
            GuestLogin(device);
            Do("type nickname " + name, "press Decide");
        }

        protected void Login(string device)
        {
            Boot(device);
            Do("press guest_login", "press OK");
        }

        // A new character in the camp; setup sets its server-side state before that login.
        protected void ToCamp(string device, string name, Action<GameServer.Store, GameServer.Character> setup = null)
        {
            NewPlayer(device, name);
            // The setup runs between creation and the next login, so that login reads the changed
            // state.
            if (setup != null) Server(s => setup(s, Char(device)));
            Login(device);
        }

        protected void ToCamp(string device)
        {
            // The name is "Camp" plus the device's first two characters.
            ToCamp(device, "Camp" + device.Substring(0, 2));
        }
    }
}
