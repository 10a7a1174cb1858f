/*
 * Tests the blood-pact section of the camp against the game server's in-memory store. Each test
 * seeds characters through ToCamp's setup callback or Server, drives the UI with Do, and then
 * reads back both the client (Player, GameMgr, saved data) and the server record (Char, User).
 * Level10 makes the playing character. Corrupt makes an opponent who has signed the pact, and
 * Records adds a lost salvation and a lost fight against that opponent. The bone and cash amounts
 * set here are the starting points the price assertions count from.
 */
using System;
using System.Linq;
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.CampPact
{
    // Blood pact (V1–V7): the Pact section from the camp, against the server stand-in.
    [Collection("Engine")]
    public class PactTests : PactSession
    {
        // A character at level 10 (played up to it), optionally already pacted, back in the camp.
        protected void Level10(string device, bool pact = false, int bone = 100)
        {
            // exp 4500 is the amount the tests use for level 10. cash 50 is the gem balance that
            // the hide tests count down from. The nickname is "Camp" plus the device's first two
            // characters.
            ToCamp(device, "Camp" + device.Substring(0, 2), (s, c) => { c.exp = 4500; c.bloodpact = pact; c.bone = bone; s.users[c.user_sn].cash = 50; });
        }

        // Another player who signed the pact: the corrupt a salvation finds.
        protected GameServer.Character Corrupt(string device)
        {
            ToCamp(device);
            // rank_point 50 is the value V2 expects beside this corrupt's name in the ranking.
            return Server(s => { var c = Char(device); c.bloodpact = true; c.rank_point = 50; return c; });
        }

        [Fact]
        public void V1_SignTheBloodPact()
        {
            Level10("v1-device-0001");
            string s = Do("show");
            Assert.Contains("title: Blood Pact", s);
            Assert.Contains("Sign: Blood Pact", s);
            // Signing sets bloodpact both on the server and in Player, removes pactPanel, and
            // shows a salvation price of 30 bones with the search highlight.
            s = Do("press Sign", "show");
            Assert.True(Char("v1-device-0001").bloodpact);
            Assert.True(Player.Instance.BLOODPACT);
            Assert.DoesNotContain("pactPanel", s);
            Assert.Contains("salvation_price: [sprite \"Icon_Bone\"] 30", s);
            Assert.Contains("search_highlight", s);
        }

        [Fact]
        public void V1_BelowLevel10_OnlyAToast()
        {
            // ToCamp without exp gives a low-level character, so the button only shows the level
            // toast and opens neither panel.
            ToCamp("w1-device-0002");
            string s = Do("press bloodpact_btn", "show");
            Assert.Contains("Requires level 10", s);
            Assert.DoesNotContain("corruptPanel", s);
            Assert.DoesNotContain("pactPanel", s);
        }

        // Records: a lost salvation (retry) and a lost fight against a corrupt's attack (revenge); the ranking holds x2.
        protected GameServer.Character Records(string device, string corrupt, int bone = 100)
        {
            var x = Corrupt(corrupt);
            Level10(device, true, bone);
            lock (GameServer.Program.store.sync)
            {
                var c = Char(device);
                // play_type 10 is the kind a hunt records (see V3). The reg_date values, 2 hours
                // and 1 hour back, give the list's "2h ago" and "1h ago".
                c.matches.Add(new BloodPactMatchData { match_sn = GameServer.Program.store.NextSn(), character_sn = x.character_sn, character_name = x.name, play_type = 10, reg_date = DateTime.UtcNow.AddHours(-2) });
                c.matches.Add(new BloodPactMatchData { match_sn = GameServer.Program.store.NextSn(), character_sn = x.character_sn, character_name = x.name, play_type = 0, rewardfame = 5, reg_date = DateTime.UtcNow.AddHours(-1) });
                // rank_point 10 is what my_rank shows for this player.
                c.rank_point = 10;
            }
            return x;
        }

        [Fact]
        public void V2_RecordsAndRanking()
        {
            var x = Records("v2-device-0001", "x2-device-0001");
            string s = Do("press bloodpact_btn", "show");
            // The retry of a lost salvation costs 20 bones and the revenge costs 40.
            Shows(s, "Result: Salvation lost", "Retry: Retry", "Price: [sprite \"Icon_Bone\"] 20", "Result: Fell to a corrupt", "Retry: Revenge",
                "Price: [sprite \"Icon_Bone\"] 40", "Time: 2h ago", "Time: 1h ago");
            // Ranking rows are matched by name, and the corrupt must appear with its 50 points.
            var rows = dfControl.VisibleControls().Where(c => c.name == "RankList").ToList();
            Assert.Contains(rows, r => r.Find<dfLabel>("Name").Text == x.name && r.Find<dfLabel>("Point").Text == "50");
            dfControl mine = dfControl.FindVisible("my_rank");
            Assert.Equal("Campv2", mine.Find<dfLabel>("Name").Text);
            Assert.Equal("10", mine.Find<dfLabel>("Point").Text);
        }

        [Fact]
        public void V3_HuntACorrupt_StartsASalvationQuest()
        {
            Corrupt("x3-device-0001");
            Level10("v3-device-0001", true);
            Do("press bloodpact_btn", "press Salvation", "wait 2");
            var c = Char("v3-device-0001");
            // A hunt costs 30 bones (100 - 30 = 70), and the server records one match, with
            // play_type 10.
            Assert.Equal(70, c.bone);
            Assert.Equal(10, c.matches.Single().play_type);
            Assert.NotNull(GameMgr.salvation);
            // The salvation quest index falls in 29700 to 29702, and the client's scene list ends
            // with Loading and then the quest's scene.
            Assert.InRange(GameMgr.quest_data.Index, 29700, 29702);
            Assert.True(SaveDataMgr.ExistUserData("?tag=FIRSTSALVATION"));
            Assert.Equal(new[] { "Loading", GameMgr.quest_data.Scene }, loaded.Skip(loaded.Count - 2));
        }

        [Fact]
        public void V3_ShortOfBone_ShowsAPopupWhoseOkSendsTheHuntAndTheServerRefusesIt()
        {
            Corrupt("y3-device-0001");
            // With 10 bones, below the 30 price, the client shows a popup. OK still sends the
            // start request, the server answers SHORTAGE_BONE, and the player stays in the camp.
            Level10("w3-device-0001", true, 10);
            string s = Do("press bloodpact_btn", "press Salvation", "show");
            Assert.Contains("Not enough bones.", s);
            Assert.Contains("Req_BloodPactMatchStart -> Res_BloodPactMatchStart error_code=" + (int)SERVER_ERROR.SHORTAGE_BONE, Printed("press OK", "wait 2"));
            Assert.Equal(SCENE_ID.Scene_Camp, SceneMgr.Instance.CurScene.scene);
        }

        [Fact]
        public void V4_RetryFromARecord()
        {
            Records("v4-device-0001", "x4-device-0001");
            // Turning use_everyplay on and restarting makes rec_btn available for the check at the
            // end of this test.
            Do("press option_btn", "type use_everyplay true", "press Back", "press OK", "wait 2", "press guest_login", "press OK");   // the record button shows
            // Retry 1 costs 20 bones here (100 - 20 = 80). It records a play_type 12 match and
            // starts a SalvationRetry quest indexed 29800 to 29802.
            Do("press bloodpact_btn", "press Retry 1", "wait 2");
            var c = Char("v4-device-0001");
            Assert.Equal(80, c.bone);
            Assert.Contains(c.matches, m => m.play_type == 12);
            Assert.InRange(GameMgr.quest_data.Index, 29800, 29802);
            Assert.Equal(QuestType.SalvationRetry, GameMgr.quest_data.QuestType);
            Assert.Equal(new[] { "Loading", GameMgr.quest_data.Scene }, loaded.Skip(loaded.Count - 2));
            // Starting and then stopping a recording prints metadata that names the quest scene.
            Assert.Contains("scene_name=" + GameMgr.quest_data.Scene, Printed("press rec_btn", "press rec_btn"));
        }

        [Fact]
        public void V4_RevengeShortOfBone_ShowsAPopup()
        {
            // With 30 bones the 40-bone revenge only brings up the popup, and the server's bone
            // count stays 30.
            Records("w4-device-0001", "y4-device-0001", 30);
            string s = Do("press bloodpact_btn", "press Retry", "show");
            Assert.Contains("Not enough bones.", s);
            Assert.Equal(30, Char("w4-device-0001").bone);
        }

        [Fact]
        public void V5_ViewAPlayer()
        {
            var x = Records("v5-device-0001", "x5-device-0001");
            Do("press bloodpact_btn");
            // Info buttons appear in more than one list; press Info takes the index of the first
            // one whose parent is RecordList.
            int row = dfControl.VisibleControls().Where(c => c.name == "Info").ToList().FindIndex(c => c.Parent.name == "RecordList");
            string s = Do("press Info " + row, "show");
            // The tip text is the localized FRIENDSINFORMATION format filled with the corrupt's
            // name.
            Assert.Contains("user_tip: " + string.Format(Util.LocalizedContentsString("FRIENDSINFORMATION"), x.name), s);
            Assert.Contains("item_list", s);
            Assert.True(dfControl.FindVisible("item_list").Controls.Count > 0);
            // The character preview under BloodPact gets weapon 30000.
            Assert.Equal(30000, UnityEngine.Object.FindObjectOfType<BloodPact>().GetComponentInChildren<DummySpawner>().weapon);
            Do("press Character");
            Assert.Equal("1", dfControl.FindVisible("LevelValue").ShownText);
            Assert.Contains("Sprite: [AddMaxHP]", Do("press Skills", "show"));
            s = Do("press Close", "show");
            Assert.DoesNotContain("user_tip", s);
        }

        [Fact]
        public void V6_HideFromAttacks()
        {
            Level10("v6-device-0001", true);
            // Hide asks for confirmation first.
            string s = Do("press hide", "show");
            Assert.Contains("Hide from blood pact hunters for a while?", s);
            s = Do("press OK", "show");
            // OK spends 10 gems (50 to 40) and marks the player as hiding.
            Assert.Equal(40, User("v6-device-0001").cash);
            Assert.Contains("hideTime: Hiding", s);
            Assert.True(Player.Instance.IsHiding);
            // Starting a salvation while hiding asks whether to cancel the hiding.
            s = Do("press Salvation", "show");
            Assert.Contains("Starting this cancels your hiding. Continue?", s);
        }

        [Fact]
        public void V6_WithoutThePact_NothingHappens()
        {
            Level10("w6-device-0001");
            // Without the pact, hide opens no prompt and cash stays 50.
            string s = Do("press hide", "show");
            Assert.DoesNotContain("Hide from blood pact hunters", s);
            Assert.Equal(50, User("w6-device-0001").cash);
        }

        [Fact]
        public void V6_ShortOfGems_TheServerRefuses()
        {
            Level10("x6-device-0001", true);
            // Cash drops to 5 only after login, so the client still offers the hide. The refusal
            // shows the SHORTAGE_GEM toast, and hiding stays off.
            Server(s => User("x6-device-0001").cash = 5);
            string s = Do("press hide", "press OK", "show");
            Assert.Contains("ToastText: " + Util.LocalizedContentsString("SHORTAGE_GEM"), s);
            Assert.Contains("hideTime: Hide", s);
            Assert.False(Player.Instance.IsHiding);
        }

        [Fact]
        public void V7_CompensationPanel()
        {
            Level10("v7-device-0001", true);
            // The weekly rewards panel shows only between the Compensation and Close presses.
            Assert.DoesNotContain("Weekly rewards", Do("press bloodpact_btn", "show"));
            Assert.Contains("Weekly rewards", Do("press Compensation", "show"));
            Assert.DoesNotContain("Weekly rewards", Do("press Close", "show"));
        }
    }
}
