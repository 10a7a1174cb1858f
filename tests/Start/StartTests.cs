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
    // The player's own start (scene table, frame loop, commands) against the server stand-in on free loopback ports.
    [Collection("Engine")]
    public class StartTests
    {
        static int port;
        static readonly object sync = new object();
        List<string> loaded = new List<string>();
        StringWriter screen;

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        static void Server()
        {
            lock (sync)
            {
                if (port != 0) return;
                int p = FreePort(), chat = FreePort();
                string[] args = { "--port", p.ToString(), "--chat-port", chat.ToString(), "--behavior-port", FreePort().ToString() };
                new Thread(() => { try { GameServer.Program.Main(args); } catch (Exception e) { Console.WriteLine(e); } }) { IsBackground = true }.Start();
                for (int i = 0; i < 200; i++)
                {
                    try { using (new TcpClient("127.0.0.1", p)) { port = p; return; } }
                    catch (SocketException) { Thread.Sleep(50); }
                }
                throw new Exception("game server did not start");
            }
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        // Scene 0 on a fresh device; the web client points at the stand-in's port (the code's name resolves only through /etc/hosts).
        void Boot(string device, int server_port = 0)
        {
            Server();
            Engine.Reset();
            Application.RunFolder = Path.Combine(Path.GetTempPath(), "start-tests", device + "-" + Guid.NewGuid().ToString("N"));
            SystemInfo.deviceUniqueIdentifier = device;
            GooglePlayConnection.signedInAccount = null;
            GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
            Host.Out = screen = new StringWriter();
            Host.Load();
            Action<int, string> build = Scenes.Builder;
            Scenes.Builder = (i, n) => { loaded.Add(n); build(i, n); };
            object client = Field(WebController.Instance, "bmWebClient");
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, "http://127.0.0.1:" + (server_port == 0 ? port : server_port) + "/game/proxy");
            Host.Settle();
        }

        string Do(params string[] commands)
        {
            screen.GetStringBuilder().Clear();
            foreach (string c in commands) Host.Command(c);
            return screen.ToString();
        }

        static GameServer.User User(string device)
        {
            lock (GameServer.Program.store.sync) return GameServer.Program.store.users.Values.FirstOrDefault(u => u.devices.Contains(device));
        }

        void GuestLogin(string device)
        {
            Boot(device);
            Assert.Contains("Guest Login", Do("call LoginGUI LoginUseDevice", "show"));
            Do("call Popup OnOK");
        }

        void ToCamp(string device)
        {
            GuestLogin(device);
            Do("type nickname Camp" + device.Substring(0, 2), "call CreateCharacterGUI OnDecide");
            Boot(device);
            Do("call LoginGUI LoginUseDevice", "call Popup OnOK");
        }

        [Fact]
        public void B1_Boot_LoadsOrDefaultsTheOptionsAndSavesThem()
        {
            Boot("b1-device-0001");
            byte language;
            Assert.True(SaveDataMgr.LoadApplicationData<byte>("?tag=LOCALIZE", out language));
            Assert.Equal((byte)SystemLanguage.English, language);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameCore>());
            Assert.Equal(SCENE_ID.Scene_Login, SceneMgr.Instance.CurScene.scene);
        }

        [Fact]
        public void B2_InitScreen_ChoosesTheFontChecksTheObbAndGoesToUpdate()
        {
            Boot("b2-device-0001");
            Assert.NotNull(GameCore.Font);
            Assert.True(File.Exists(GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath())));
            Assert.Equal(new[] { "Update", "Login" }, loaded.Take(2));
        }

        [Fact]
        public void B3_Update_ChecksTheVersionLoadsTheTablesAndOpensLogin()
        {
            Boot("b3-device-0001");
            Assert.True(SystemDataMgr.Instance.IsInitialized);
            Assert.NotNull(SystemDataMgr.Instance.QuestMgr.Find("200001"));
            Assert.True(((BmWebClient)Field(WebController.Instance, "bmWebClient")).ChatPort > 0);
            Assert.Contains("sns_label: Google Play Login", Do("show"));
        }

        [Fact]
        public void B4_Loading_ShowsATipThenTheCamp()
        {
            GuestLogin("b4-device-0001");
            Do("type nickname Campb4", "call CreateCharacterGUI OnDecide");
            Boot("b4-device-0001");
            Do("call LoginGUI LoginUseDevice");
            UnityEngine.Object.FindObjectOfType<Popup>().OnOK();
            for (int i = 0; i < 3000 && string.IsNullOrEmpty(dfControl.FindVisible("description")?.ShownText); i++) { Engine.Step(); Thread.Sleep(1); }
            Assert.Equal("Guard at the right moment to stagger your enemy.", dfControl.FindVisible("tip").ShownText);
            Assert.Equal("Loading...", dfControl.FindVisible("description").ShownText);
            Host.Settle();
            Assert.Equal(new[] { "Loading", "Camp" }, loaded.Skip(loaded.Count - 2));
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CampMgr>());
        }

        [Fact]
        public void B5_NetworkFailure_ShowsFailNetworkThenRestarts()
        {
            Boot("b5-device-0001");
            object client = Field(WebController.Instance, "bmWebClient");
            var down = new TcpListener(IPAddress.Loopback, 0);
            down.Start();
            new Thread(() => { try { while (true) down.AcceptTcpClient().Close(); } catch (SocketException) { } }) { IsBackground = true }.Start();
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, "http://127.0.0.1:" + ((IPEndPoint)down.LocalEndpoint).Port + "/game/proxy");
            string shown = Do("call LoginGUI LoginUseDevice", "call Popup OnOK", "show");
            Assert.Contains("Could not reach the server.", shown);
            loaded.Clear();
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, "http://127.0.0.1:" + port + "/game/proxy");
            Do("call Popup OnOK");
            down.Stop();
            Assert.Equal(new[] { "Update", "Login" }, loaded);
        }

        [Fact]
        public void B6_IdleTimeOut_InCampShowsThePopupThenRestarts()
        {
            ToCamp("b6-device-0001");
            UnityEngine.Object.FindObjectOfType<GameCore>().disconnect_input = 0.05;
            Engine.ApplicationFocus(true);
            Thread.Sleep(100);
            Assert.Contains("No input for a long time.", Do("wait 1", "show"));
            loaded.Clear();
            Do("call Popup OnOK");
            Assert.Equal("Update", loaded.First());
        }

        [Fact]
        public void B9_Login_RegistersThePushId()
        {
            GuestLogin("b9-device-0001");
            Assert.Equal("gcm-b9-device-0001", User("b9-device-0001").reg_id);
        }

        [Fact]
        public void B10_InjectedAssembly_IsReportedToTheServer()
        {
            Boot("b10-device-001");
            var log = new StringWriter();
            TextWriter was = Console.Out;
            Console.SetOut(log);
            try
            {
                Assembly.Load(File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "Microsoft.VisualBasic.Core.dll")));
                Do("wait 1");
            }
            finally { Console.SetOut(was); }
            Assert.Contains("Req_ReportAbuse -> Res_ReportAbuse error_code=0", log.ToString());
        }

        [Fact]
        public void L1_GooglePlayLogin_SendsThePlayerIdAndOpensCharacterCreation()
        {
            Boot("l1-device-0001");
            GooglePlayConnection.signedInAccount = new GooglePlayerTemplate("g-l1-player", "L1 Player");
            Assert.Contains("nickname", Do("call LoginGUI LoginUseSNS", "show"));
            Assert.Equal("g-l1-player", User("l1-device-0001").sns_sn);
        }

        [Fact]
        public void L2_GuestLogin_OpensCharacterCreation()
        {
            GuestLogin("l2-device-0001");
            Assert.Contains("nickname: Enter a nickname", Do("show"));
            Assert.NotNull(User("l2-device-0001"));
        }

        [Fact]
        public void L3_MoveGuestToGooglePlay_GoesBackToLogin()
        {
            ToCamp("l3-device-0001");
            Assert.Contains("Link this account to Google Play?", Do("call CampMgr GameCenter", "show"));
            Do("call Popup OnOK");
            Assert.Contains("sns_label: Google Play Login", Do("show"));
        }

        [Fact]
        public void L4_Join_CreatesAnIdAccount()
        {
            Boot("l4-device-0001");
            Assert.Contains("WebController.Join replied: Res_UserCreate", Do("call WebController Join l4user secret L4"));
            lock (GameServer.Program.store.sync) Assert.Contains(GameServer.Program.store.users.Values, u => u.user_id == "l4user");
        }

        [Fact]
        public void C1_TabChange_PreviewsThatStarterSet()
        {
            GuestLogin("c1-device-0001");
            Assert.Contains("StrongPage", Do("type strip 1", "show"));
            DummySpawner spawner = UnityEngine.Object.FindObjectOfType<DummySpawner>();
            Assert.Equal(35000, spawner.weapon);
            Assert.Equal(BMNet.ItemType.Strong, (BMNet.ItemType)Field(UnityEngine.Object.FindObjectOfType<CreateCharacterGUI>(), "weapon"));
        }

        [Fact]
        public void C2_NameAndCreate_PlaysThePrologue()
        {
            GuestLogin("c2-device-0001");
            Do("type nickname Hero C2", "call CreateCharacterGUI OnDecide");
            Assert.Equal("HeroC2", GameServer.Program.store.chars[User("c2-device-0001").character_sn].name);
            Assert.NotNull(GameMgr.quest);
            Assert.Equal(new[] { "Loading", GameMgr.quest_data.Scene }, loaded.Skip(loaded.Count - 2));
        }

        [Fact]
        public void C2_EmptyNickname_IsRefused()
        {
            GuestLogin("c2-device-0002");
            Assert.Contains("This nickname cannot be used.", Do("type nickname  ", "call CreateCharacterGUI OnDecide", "show"));
            Assert.Equal(0, User("c2-device-0002").character_sn);
        }
    }
}
