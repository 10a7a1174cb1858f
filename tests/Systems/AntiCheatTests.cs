using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class AntiCheatTests
    {
        // A loopback web server that keeps every payload and answers Res_ReportAbuse.
        sealed class Server
        {
            public readonly List<string> payloads = new List<string>();
            public readonly string url;
            readonly HttpListener http = new HttpListener();

            public Server()
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                url = "http://127.0.0.1:" + port + "/game/proxy";
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (http.IsListening)
                        {
                            HttpListenerContext c = http.GetContext();
                            string form = new StreamReader(c.Request.InputStream).ReadToEnd();
                            foreach (string field in form.Split('&'))
                                if (field.StartsWith("payload="))
                                    lock (payloads) payloads.Add(WebUtility.UrlDecode(field.Substring(8)));
                            byte[] answer = Encoding.UTF8.GetBytes(PurePacket.Create(new Res_ReportAbuse()).Serialize());
                            c.Response.OutputStream.Write(answer, 0, answer.Length);
                            c.Response.Close();
                        }
                    }
                    catch (HttpListenerException) { }
                    catch (System.ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            public int Count { get { lock (payloads) return payloads.Count; } }
            public void Stop() { http.Close(); }
        }

        // Init scene: GameCore (starts the detectors) and WebController; the web client is pointed at the test's server.
        static Server Boot()
        {
            Game.NewDevice();
            Server server = new Server();
            Game.Add<WebController>("WebController");
            Game.Add<GameCore>("GameCore");
            Engine.Step();
            object client = typeof(WebController).GetField("bmWebClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(WebController.Instance);
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, server.url);
            return server;
        }

        // what a memory editor does: the plain copy of the value is changed, the hidden one is not
        static void Tamper(SecureAbility ability, float value)
        {
            FieldInfo f = typeof(SecureAbility).GetField("AttackPower");
            object boxed = f.GetValue(ability);
            boxed.GetType().GetField("fake", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boxed, value);
            f.SetValue(ability, boxed);
        }

        [Fact]
        public void B10_TamperedObscuredValueIsReported()
        {
            Server server = Boot();
            try
            {
                SecureAbility ability = new SecureAbility();
                ability.AttackPower = 120f;
                Tamper(ability, 9999f);
                float attack = ability.AttackPower;
                Assert.True(Game.StepUntil(() => server.Count > 0));
                Assert.Equal(120f, attack);
                PurePacket sent = PurePacket.Deserialize(server.payloads[0]);
                Assert.Equal((int)PACKET_ID.Req_ReportAbuse, sent.pid);
                Assert.Equal((byte)AbuseType.ET_CHEAT, sent.GetPacket<Req_ReportAbuse>().abuse_type);
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void B10_HonestChangeIsNotReported()
        {
            Server server = Boot();
            try
            {
                SecureAbility ability = new SecureAbility();
                ability.AttackPower = 120f;
                ability.AttackPower = ability.AttackPower + 30f;
                Assert.Equal(150f, (float)ability.AttackPower);
                Engine.Step(20);
                Thread.Sleep(200);
                Engine.Step(5);
                Assert.Equal(0, server.Count);
            }
            finally { server.Stop(); }
        }
    }
}
