using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.QuestFlow
{
    // A quest run from the start: the camp's altar (or character creation) through Loading into the quest map,
    // the HUD, pause, death and revive, and the end popups back to the camp.
    [Collection("Engine")]
    public class QuestFlowTests : Tests.Start.GameSession
    {
        /// <summary>
        /// Found anew on each use, since Retry and the return to the camp load new scenes and a
        /// GameMgr kept from before may not be the live one.
        /// </summary>
        static GameMgr Gm { get { return UnityEngine.Object.FindObjectOfType<GameMgr>(); } }

        /// <summary>
        /// Returns the last n scene names that Boot's builder wrapper appended; after Camp,
        /// Loading, RuinVillage02, Last(3) gives those three.
        /// </summary>
        string[] Last(int n) { return loaded.Skip(loaded.Count - n).ToArray(); }

        // The altar's first quest (Ruined Village, level 1) started, the fade-in done.
        void Quest(string device, string name, Action<GameServer.Store, GameServer.Character> change = null)
        {
            ToCamp(device, name, change);
            Do("press quest_btn", "press Start", "wait 4");
        }

        string Die(float seconds = 3)
        {
            // The kill is followed by a wait, 3 seconds unless given, so the revive or end popup
            // is up when the screen is shown.
            Gm.LocalPlayer.HP.KillMySelf(false);
            return Do("wait " + seconds, "show");
        }

        [Fact]
        public void Q3_G1_G2_QuestChosenInTheCamp_IsCreatedOnTheServerBuiltAndStartsTheClock()
        {
            ToCamp("qf-g1-device", "QuestG1");
            Do("press quest_btn", "press Start", "wait 1");
            // One second in, the map is loaded but the play is not yet started; started turns true
            // only after the later wait of 4.
            Assert.Equal(new[] { "Camp", "Loading", "RuinVillage02" }, Last(3));
            Assert.Equal(20001, Char("qf-g1-device").play.quest_index);
            int act;
            Assert.True(SaveDataMgr.LoadUserData("?tag=LASTACT", out act));
            Assert.Equal(1, act);
            Assert.Equal(20001, GameMgr.quest_data.Index);
            Assert.Equal(20001, GameMgr.quest.quest_index);
            Assert.NotNull(Gm.LocalPlayer);
            Assert.Equal(1, Gm.Revive);
            Assert.Equal(3, Gm.Recovery);
            Do("wait 4");
            Assert.True(Char("qf-g1-device").play.started);
            Assert.Equal(GameMgr.GameProcess.Play, Gm.CurProcess);
            Assert.Equal(SCENE_ID.Scene_Game, SceneMgr.Instance.CurScene.scene);
        }

        [Fact]
        public void G19_Hud_ShowsHealthPotionsAndTheTimerCountingDown()
        {
            Quest("qf-g19-device", "QuestG19");
            string shown = Do("show");
            // Shows matches substrings, so "timer: 14:5" accepts any time from 14:50 to 14:59.
            Shows(shown, "hp: 1", "count: 3", "timer: 14:5");
            string timer = dfControl.FindVisible("timer").ShownText;
            Do("wait 2");
            Assert.NotEqual(timer, dfControl.FindVisible("timer").ShownText);
        }

        [Fact]
        public void G20_PauseMenu_PausesResumesAndLeavesForTheCampWithoutAFailRequest()
        {
            Quest("qf-g20-device", "QuestG20");
            string shown = Do("key Escape", "show");
            Assert.Contains("Title: Paused", shown);
            Assert.Equal(GameMgr.GameProcess.Pause, Gm.CurProcess);
            // Pause stops game time through timeScale 0, and Resume brings it back to 1.
            Assert.Equal(0f, Time.timeScale);
            Do("press Resume");
            Assert.Equal(GameMgr.GameProcess.Play, Gm.CurProcess);
            Assert.Equal(1f, Time.timeScale);
            Do("key Escape", "press Exit");
            Assert.Equal(new[] { "Loading", "Camp" }, Last(2));
            // The play record stays in the store, as leaving from the pause menu sends no fail
            // request.
            Assert.NotNull(Char("qf-g20-device").play);
        }

        [Fact]
        public void G20_FocusLostOpensTheMenu_RetryCreatesTheQuestAgainAndReloadsTheMap()
        {
            Quest("qf-g20-device2", "QuestG20b");
            // Losing application focus opens the same pause menu as Escape.
            Engine.ApplicationFocus(false);
            Assert.Contains("Title: Paused", Do("show"));
            GameServer.Play first = Char("qf-g20-device2").play;
            Do("press Retry", "wait 4");
            Assert.Equal(new[] { "RuinVillage02", "Loading", "RuinVillage02" }, Last(3));
            Assert.NotNull(Char("qf-g20-device2").play);
            // A different play object shows that Retry created the quest again on the server.
            Assert.NotSame(first, Char("qf-g20-device2").play);
            Assert.Equal(GameMgr.GameProcess.Play, Gm.CurProcess);
        }

        [Fact]
        public void G21_TimeRunningOut_KillsThePlayerAndOffersARevive()
        {
            Quest("qf-g21-device", "QuestG21");
            // Waiting 900 seconds runs the clock to 00:00; the player then dies and the popup
            // offers the free revive.
            string shown = Do("wait 900", "show");
            Assert.Contains("timer: 00:00", shown);
            Assert.False(Gm.LocalPlayer.HP.IsAlive);
            Assert.Contains("Contents: Revive? (3 left)", shown);
            Assert.Contains("GoldPrice: [sprite \"Icon_Gold\"] Free", shown);
        }

        [Fact]
        public void G21_Revive_FreeThenPaidInGoldThenInGems()
        {
            // Three revives in a row: the free one leaves gold at 1000 and Revive at 0, the next
            // costs 500 gold (1000 to 500), and the third costs 5 gems (50 to 45).
            Quest("qf-g21-device2", "QuestG21b", (s, c) => { c.gold = 1000; s.users[c.user_sn].cash = 50; });
            Assert.Contains("REVIVEPopup", Die());
            Do("press GoldRevive");
            Assert.True(Gm.LocalPlayer.HP.IsAlive);
            Assert.Equal(0, Gm.Revive);
            Assert.Contains("count: 2", Do("press Potion", "show"));   // died standing still, the controls act again
            Assert.Equal(1000, Char("qf-g21-device2").gold);

            Assert.Contains("GoldPrice: [sprite \"Icon_Gold\"] 500", Die());
            Do("press GoldRevive");
            Assert.True(Gm.LocalPlayer.HP.IsAlive);
            Assert.Equal(500, Char("qf-g21-device2").gold);
            Assert.Equal(500, global::Player.Instance.Gold);

            Die();
            Do("press GemRevive");
            Assert.True(Gm.LocalPlayer.HP.IsAlive);
            Assert.Equal(45, User("qf-g21-device2").cash);
            Assert.Equal(3, Gm.Recorder.ReviveCount);
        }

        [Fact]
        public void G21_ReviveWithoutEnoughGoldOrGems_IsRefused()
        {
            Quest("qf-g21-device3", "QuestG21c", (s, c) => { c.gold = 100; s.users[c.user_sn].cash = 0; });
            Die();
            // With 0 gems the gem revive is refused: the player is still dead and the free revive
            // is still left.
            Do("press GemRevive");
            Assert.False(Gm.LocalPlayer.HP.IsAlive);
            Assert.Equal(1, Gm.Revive);
            // A gold revive with Revive at 1 is free, so this one succeeds; the next death costs
            // 500 gold, which 100 cannot pay.
            Do("press GoldRevive");
            Die();
            string shown = Do("press GoldRevive", "show");
            Assert.Contains("Not enough gold.", shown);
            Assert.Contains("REVIVEPopup", shown);
            Assert.False(Gm.LocalPlayer.HP.IsAlive);
            Assert.Equal(100, Char("qf-g21-device3").gold);
            Assert.Equal(1, Gm.Recorder.ReviveCount);
        }

        [Fact]
        public void G22_Success_SendsTheRunShowsTheRewardsAndReturnsToTheCamp()
        {
            Quest("qf-g22-device", "QuestG22", (s, c) => c.gold = 1000);
            // KeyMotherEnd ends the quest with success and opens a five-second countdown; waiting
            // 6 seconds passes it.
            Assert.Contains("Leaving in 5", Do("call GameMgr KeyMotherEnd", "show"));
            string shown = Do("wait 6", "show");
            Assert.Contains("Title: Success", shown);
            Assert.Contains("clear_rank: SS", shown);
            // Gold 1000 plus the reward of 150 makes 1150, and the play record is cleared once the
            // run is sent.
            Assert.Equal(1150, Char("qf-g22-device").gold);
            Assert.Null(Char("qf-g22-device").play);
            shown = Do("tap 640 360", "show");   // a touch turns the popup's page
            Shows(shown, "totalGold: 1,150", "ownEXP: 100", "totalEXP: 40");   // EXP to the next level, before and after
            // A second tap, a joystick button and Camp close the popup and load the camp.
            Do("tap 640 360", "key Joystick1Button0", "press Camp", "wait 2");
            Assert.Equal(new[] { "Loading", "Camp" }, Last(2));
            // The clear rank is stored as a byte at index 1 of the quest's entry under 20001.
            Assert.Equal((byte)BMNet.ClearRankType.SS, Char("qf-g22-device").quests[20001][1]);
            Assert.Contains("New quest:", Do("show"));
        }

        [Fact]
        public void G22_SuccessWithALevelUp_ShowsTheLevelPageBeforeTheRank()
        {
            // Starting at 50 EXP, the quest's reward levels the character up, so the first page
            // shows the level and the rank comes only after a tap.
            Quest("qf-g22-device2", "QuestG22b", (s, c) => c.exp = 50);
            string shown = Do("call GameMgr KeyMotherEnd", "wait 6", "show");
            Assert.DoesNotContain("clear_rank", shown);
            Assert.Contains("clear_rank: SS", Do("tap 640 360", "show"));
        }

        [Fact]
        public void G23_ReviveRefused_SendsFailQuestShowsTheCountdownThenTheCamp()
        {
            Quest("qf-g23-device", "QuestG23");
            Die();
            // Cancel refuses the revive; the fail reaches the server, which clears the play
            // record.
            string shown = Do("press Cancel", "wait 3", "show");
            Assert.Null(Char("qf-g23-device").play);
            Assert.Contains("Title: Fail", shown);
            Assert.Contains("Timer: Leaving in", shown);
            // Twelve more seconds outlast the fail countdown and load the camp.
            Do("wait 12");
            Assert.Equal(new[] { "Loading", "Camp" }, Last(2));
        }

        // The hunter (level 10) and a corrupt to hunt, both in the blood pact.
        void Salvation(string device, string name)
        {
            // The corrupt is made first on its own device; the hunter is made last so the running
            // session is the hunter's, with hide_end set a minute in the past.
            ToCamp(device + "-t", name + "T", (s, c) => c.bloodpact = true);
            ToCamp(device, name, (s, c) => { c.bloodpact = true; c.exp = 4500; c.hide_end = DateTime.UtcNow.AddMinutes(-1); });
            Do("press bloodpact_btn", "press Salvation", "wait 4");
        }

        [Fact]
        public void G24_SalvationWon_SendsMatchEndShowsTheFameAndReturnsToTheCamp()
        {
            Salvation("qf-g24-device", "HuntG24");
            Assert.Equal("Loading", Last(2)[0]);
            Assert.Equal(GameMgr.GameProcess.Play, Gm.CurProcess);
            // Unlike the quest, this hunt never marks the play started on the server.
            Assert.False(Char("qf-g24-device").play.started);
            string shown = Do("call GameMgr KeyMotherEnd", "wait 3", "show");
            Assert.Contains("Title: Salvation won", shown);
            Assert.Contains("total_faith: 10", shown);
            // Winning adds one to win_count and shows a total faith of 10.
            Assert.Equal(1, Char("qf-g24-device").win_count);
            Do("press OK", "wait 2");
            Assert.Equal(new[] { "Loading", "Camp" }, Last(2));
        }

        [Fact]
        public void G24_SalvationLost_WhenThePlayerDies()
        {
            Salvation("qf-g24-device2", "HuntG24b");
            string shown = Die(4);
            Assert.Contains("Title: Salvation lost", shown);
            Assert.Equal(1, Char("qf-g24-device2").lose_count);
            Do("press OK", "wait 2");
            Assert.Equal(new[] { "Loading", "Camp" }, Last(2));
        }

        [Fact]
        public void G25_Prologue_ShowsTheProphecyWithoutAClockAndEndsInTheCampAtDeath()
        {
            GuestLogin("qf-g25-device");
            // Deciding the nickname goes straight through Loading into RuinVillage01, without the
            // camp.
            string shown = Do("type nickname ProG25", "press Decide", "show");
            Assert.Equal(new[] { "Loading", "RuinVillage01" }, Last(2));
            Assert.Contains("Contents: The prophecy has begun.", shown);
            Do("wait 10");
            Assert.Equal(GameMgr.GameProcess.Play, Gm.CurProcess);
            // The prologue is in play without the server's play being started.
            Assert.False(Char("qf-g25-device").play.started);
            // Death ends the prologue, and 8 more seconds load the camp.
            Assert.Contains("The prologue is over.", Die(4));
            Do("wait 8");
            Assert.Equal(new[] { "Loading", "Camp" }, Last(2));
        }
    }
}
