/*
 * Drives the account link in Options from start to finish. A Google Play login on one device lets
 * Export show a code, which the server's store maps to that user. Entering that code through
 * Import on a second device switches it to the first device's character. GooglePlayCamp has to run
 * before the link screens, because it creates the character and reaches the camp. Assertions on
 * the server's store read it under its sync lock, the same way every other read of it here does.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.CampPact
{
    // Device link (D1–D2): Options → account link, with Google Play connected on the device.
    [Collection("Engine")]
    public class DeviceLinkTests : PactSession
    {
        // Google Play login on this device (a new account gets a character first), then the camp.
        void GooglePlayCamp(string device, string player_id)
        {
            // There are two passes: the first login on a fresh device leads to character creation,
            // and the second boot logs in to that existing character and lands in the camp.
            for (int i = 0; i < 2; i++)
            {
                Boot(device);
                // The account is given as "id:display name" through an environment variable, set
                // again in each pass before the login press.
                Environment.SetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT", player_id + ":Player " + player_id);
                Do("press sns_login");
                // The nickname is typed only in the first pass; it is "Camp" plus the device's
                // first two characters, so d2-device-0001 gives Campd2, the name D2 expects after
                // the import.
                if (i == 0) Do("type nickname Camp" + device.Substring(0, 2), "press Decide");
            }
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
        }

        string Export(string device, string player_id)
        {
            GooglePlayCamp(device, player_id);
            // The LinkSame button must read Link before the code is asked for.
            string s = Do("press option_btn", "press AccountLink", "press Export", "show");
            Assert.Contains("LinkSame: Link", s);
            Do("press LinkDiff");
            return dfControl.FindVisible("code_output").ShownText;
        }

        [Fact]
        public void D1_Export_ShowsALinkCode()
        {
            string code = Export("d1-device-0001", "gp-d1");
            // A code is exactly six digits, and cert_codes maps it to the exporting user's
            // user_sn.
            Assert.Matches("^[0-9]{6}$", code);
            lock (GameServer.Program.store.sync) Assert.Equal(User("d1-device-0001").user_sn, GameServer.Program.store.cert_codes[code]);
        }

        [Fact]
        public void D1_WithoutGooglePlay_NoCode()
        {
            // ToCamp alone has no Google Play login, so the same presses leave code_output empty
            // and store no code for this user.
            ToCamp("e1-device-0001");
            Do("press option_btn", "press AccountLink", "press Export", "press LinkDiff");
            Assert.True(string.IsNullOrEmpty(dfControl.FindVisible("code_output").ShownText));
            lock (GameServer.Program.store.sync) Assert.DoesNotContain(User("e1-device-0001").user_sn, GameServer.Program.store.cert_codes.Values);
        }

        [Fact]
        public void D2_Import_TheNewDeviceGetsTheOldCharacter()
        {
            string code = Export("d2-device-0001", "gp-d2");
            // A second device with a different account gets its own character, Campd3, before the
            // import.
            GooglePlayCamp("d3-device-0002", "gp-d3");
            Assert.Equal("Campd3", Player.Instance.Name);
            // Clearing the recorded scene list first means the assertion below sees only the
            // scenes loaded by the link.
            loaded.Clear();
            Do("press option_btn", "press AccountLink", "press Import", "type code_input " + code, "press Link", "wait 2");
            // A successful link restarts the game: the scenes loaded since Clear are exactly
            // Update and then Login.
            Assert.Equal(new[] { "Update", "Login" }, loaded);
            Do("press sns_login");
            Assert.Equal("Campd2", Player.Instance.Name);
        }

        [Fact]
        public void D2_WrongCode_TheServerRefusesIt()
        {
            GooglePlayCamp("d4-device-0001", "gp-d4");
            // The code 12 is refused with a toast; the player stays in the camp and d4's device
            // remains in the user's devices list.
            string s = Do("press option_btn", "press AccountLink", "press Import", "type code_input 12", "press Link", "show");
            Assert.Contains("ToastText: The link code is wrong or has expired.", s);
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
            Assert.Contains("d4-device-0001", User("d4-device-0001").devices);
        }
    }
}
