/*
 * Drives the game's start-up through its boot, update, login, loading and character-creation
 * screens, each fact starting from its own device id handed to GameSession helpers such as Boot,
 * GuestLogin or ToCamp. All facts share the Engine collection, so xUnit runs them one at a time
 * against one engine. Results are checked through the current scene id, found objects, saved
 * application data, the server's user and character records, and the list of loaded scene names.
 * Some facts step the engine by hand or set private client fields by reflection to reach states
 * the UI does not reach quickly.
 */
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
    [Collection("Engine")]
    public class StartTests : GameSession
    {
        [Fact]
        public void B1_Boot_LoadsOrDefaultsTheOptionsAndSavesThem()
        {
            Boot("b1-device-0001");
            byte language;
            // The language option is read back from saved application data under the LOCALIZE tag;
            // the True assert shows the options were saved, and on this fresh device the value is
            // English.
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
            Assert.NotNull(GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()));   // a new device has none: fetched
            // Take(2) checks only the first two scenes loaded after boot, so scenes loaded later
            // do not affect this check.
            Assert.Equal(new[] { "Update", "Login" }, loaded.Take(2));
        }

        [Fact]
        public void B3_Update_ChecksTheVersionLoadsTheTablesAndOpensLogin()
        {
            Boot("b3-device-0001");
            Assert.True(SystemDataMgr.Instance.IsInitialized);
            Assert.NotNull(SystemDataMgr.Instance.QuestMgr.Find("200001"));
            // The chat port sits on the private bmWebClient field and is read by reflection; any
            // positive value passes.
            Assert.True(((BmWebClient)Field(WebController.Instance, "bmWebClient")).ChatPort > 0);
            Assert.Contains("sns_label: Google Play Login", Do("show"));
        }

        [Fact]
        public void B4_Loading_ShowsATipThenTheCamp()
        {
            NewPlayer("b4-device-0001", "Campb4");
            Boot("b4-device-0001");
            Do("press guest_login");
            dfControl.FindVisible("OK").DoClick();   // pressed without waiting: the loading screen shows
            // Steps one frame at a time with a 1 ms sleep until the description label shows text,
            // giving up after 3000 frames, so the asserts below see the loading screen before it
            // moves on.
            for (int i = 0; i < 3000 && string.IsNullOrEmpty(dfControl.FindVisible("description")?.ShownText); i++) { Engine.Step(); Thread.Sleep(1); }
            Assert.Equal("Guard at the right moment to stagger your enemy.", dfControl.FindVisible("tip").ShownText);
            Assert.Equal("Loading...", dfControl.FindVisible("description").ShownText);
            // Host.Settle lets loading run to its end, after which the last two loaded scenes must
            // be Loading then Camp.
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
            // Port 0 lets the OS pick a free loopback port; the thread below accepts each
            // connection and closes it at once, so requests reach a socket but never get a reply.
            var down = new TcpListener(IPAddress.Loopback, 0);
            down.Start();
            // The accept loop ends when down.Stop makes the blocking AcceptTcpClient throw a
            // SocketException; IsBackground keeps the thread from holding the process open.
            new Thread(() => { try { while (true) down.AcceptTcpClient().Close(); } catch (SocketException) { } }) { IsBackground = true }.Start();
            // Points the client's private serverURL at the closing listener, keeping the
            // /game/proxy path and changing only the port.
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, "http://127.0.0.1:" + ((IPEndPoint)down.LocalEndpoint).Port + "/game/proxy");
            string shown = Do("press guest_login", "press OK", "show");
            Assert.Contains("Could not reach the server.", shown);
            // Cleared here so the final assert sees only the scenes loaded after the restart.
            loaded.Clear();
            // The URL is put back on the session's port before OK is pressed, so the restart's
            // update step can reach the server again.
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, "http://127.0.0.1:" + port + "/game/proxy");
            Do("press OK");
            down.Stop();
            Assert.Equal(new[] { "Update", "Login" }, loaded);
        }

        [Fact]
        public void B6_IdleTimeOut_InputPutsItOff_ThenInCampShowsThePopupAndRestarts()
        {
            ToCamp("b6-device-0001");
            // With disconnect_input at 2, the timings below treat it as two seconds: each 800 ms
            // gap between key presses stays under it, and the 2100 ms gap with no input goes past
            // it.
            UnityEngine.Object.FindObjectOfType<GameCore>().disconnect_input = 2;
            Do("key Space");
            Engine.ApplicationFocus(true);
            for (int i = 0; i < 3; i++)
            {
                Thread.Sleep(800);
                Assert.DoesNotContain("No input for a long time.", Do("key Space", "show"));
            }
            Thread.Sleep(2100);
            Assert.Contains("No input for a long time.", Do("wait 1", "show"));
            loaded.Clear();
            Do("press OK");
            // The first scene loaded after OK must be Update, so the game restarts from the update
            // step.
            Assert.Equal("Update", loaded.First());
        }

        [Fact]
        public void B9_Login_RegistersThePushId()
        {
            GuestLogin("b9-device-0001");
            // The push id stored on the server is the device id with a gcm- prefix.
            Assert.Equal("gcm-b9-device-0001", User("b9-device-0001").reg_id);
        }

        [Fact]
        public void B10_InjectedAssembly_IsReportedToTheServer()
        {
            Boot("b10-device-001");
            // Loads one more assembly from the runtime's folder after boot; the wait step must
            // then show Req_ReportAbuse answered with error code 0.
            Assembly.Load(File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "Microsoft.VisualBasic.Core.dll")));
            Assert.Contains("Req_ReportAbuse -> Res_ReportAbuse error_code=0", Printed("wait 1"));
        }

        [Fact]
        public void L1_GooglePlayLogin_SendsThePlayerIdAndOpensCharacterCreation()
        {
            Boot("l1-device-0001");
            // The variable holds an id and a display name split by a colon; only the id part must
            // end up as the user's sns_sn.
            Environment.SetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT", "g-l1-player:L1 Player");
            Assert.Contains("nickname", Do("press sns_login", "show"));
            Assert.Equal("g-l1-player", User("l1-device-0001").sns_sn);
        }

        [Fact]
        public void L2_GuestLogin_OpensCharacterCreation()
        {
            GuestLogin("l2-device-0001");
            Assert.Contains("nickname: Nickname", Do("show"));
            Assert.NotNull(User("l2-device-0001"));
        }

        [Fact]
        public void L3_MoveGuestToGooglePlay_GoesBackToLogin()
        {
            ToCamp("l3-device-0001");
            Assert.Contains("Link this account to Google Play?", Do("press sns", "show"));
            Do("press OK");
            Assert.Contains("sns_label: Google Play Login", Do("show"));
            // After linking, signing in with Google Play goes straight to Camp, with the same
            // character name and the Google Play id stored on the server user.
            Environment.SetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT", "g-l3-player:L3 Player");
            Do("press sns_login");
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
            Assert.Equal("g-l3-player", User("l3-device-0001").sns_sn);
            Assert.Equal("Campl3", Char("l3-device-0001").name);
        }

        [Fact]
        public void L4_Join_CreatesAnIdAccount()
        {
            Boot("l4-device-0001");
            // The call step invokes WebController.Join with three arguments; the first call must
            // create the user, and the same call again must be refused as a taken ID.
            Assert.Contains("WebController.Join replied: Res_UserCreate", Do("call WebController Join l4user secret L4"));
            Server(s => Assert.Contains(s.users.Values, u => u.user_id == "l4user"));
            Assert.Contains("Contents: This ID is already taken.", Do("call WebController Join l4user secret L4", "show"));
        }

        [Fact]
        public void C1_TabChange_PreviewsThatStarterSet()
        {
            GuestLogin("c1-device-0001");
            // Choosing 1 on the strip must show StrongPage, set the DummySpawner's preview weapon
            // to 35000 and set the GUI's private weapon field to Strong.
            Assert.Contains("StrongPage", Do("type strip 1", "show"));
            DummySpawner spawner = UnityEngine.Object.FindObjectOfType<DummySpawner>();
            Assert.Equal(35000, spawner.weapon);
            Assert.Equal(BMNet.ItemType.Strong, (BMNet.ItemType)Field(UnityEngine.Object.FindObjectOfType<CreateCharacterGUI>(), "weapon"));
        }

        [Fact]
        public void C2_NameAndCreate_PlaysThePrologue()
        {
            GuestLogin("c2-device-0001");
            // The nickname is typed with a space and must be saved without it, as HeroC2.
            Do("type nickname Hero C2", "press Decide");
            Assert.Equal("HeroC2", Char("c2-device-0001").name);
            // The player's gem count must equal the server user's cash after creation.
            Assert.Equal(User("c2-device-0001").cash, Player.Instance.Gem);
            Assert.NotNull(GameMgr.quest);
            // The prologue runs as a quest, so the last two loaded scenes are Loading and the
            // scene named by the quest data.
            Assert.Equal(new[] { "Loading", GameMgr.quest_data.Scene }, loaded.Skip(loaded.Count - 2));
        }

        [Fact]
        public void C2_UntouchedOrEmptyNickname_IsRefused()
        {
            GuestLogin("c2-device-0002");
            Assert.Contains("This nickname cannot be used.", Do("press Decide", "show"));
            // After OK closes the first popup, a nickname of spaces only is refused too;
            // character_sn staying 0 shows no character was made.
            Assert.Contains("This nickname cannot be used.", Do("press OK", "type nickname  ", "press Decide", "show"));
            Assert.Equal(0, User("c2-device-0002").character_sn);
        }
    }
}
