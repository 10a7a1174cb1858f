/*
 * Checks the camp quest board: the act list with its level and clear locks, the difficulty buttons
 * and the brief they fill, the guide of monsters and gear with its manufacture and equip buttons,
 * episode stories, and replaying the prologue. Most tests start from PastPrologue, which brings a
 * new player into the camp and records quest 20000 as cleared. Later stages are opened by clearing
 * further quests, raising exp or adding items on the server, then calling Login again so the
 * client shows the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.CampSocial
{
    [Collection("Engine")]
    public class QuestBoardTests : CampSocialSession
    {
        // A new player in the camp who has since won the prologue (20000).
        string PastPrologue(string job)
        {
            string a = Unique(job + "-");
            ToCamp(a, Unique(job.ToUpper() + "a"));
            Cleared(a, 20000);
            return a;
        }

        [Fact]
        public void Q1_QuestBoard_ShowsTheActAndItsLocks()
        {
            string a = PastPrologue("q1");
            string shown = Do("press quest_btn", "show");
            Assert.Equal("Quest", Shown("title"));
            // The locked entry lists both of its terms, a level and a prior clear.
            Shows(shown, "Label: Prologue", "Title: Ruined Village Novice", "Title: Village Outskirts Novice", "Terms: Level 2 or higher",
                "Terms: After clearing Village Outskirts 1");
            Dictionary<int, int> cleared;
            // The clearance is also in the client's saved dictionary under the CLEARQUEST tag,
            // keyed by quest index.
            Assert.True(SaveDataMgr.LoadUserDictionaryData("?tag=CLEARQUEST", out cleared));
            Assert.Contains(20000, cleared.Keys);
            // strip 1 shows the next act, whose list includes Grassland Novice.
            Assert.Contains("Title: Grassland Novice", Do("type strip 1", "show"));
        }

        [Fact]
        public void Q2_Difficulty_ShowsTheBriefOrWhatIsMissing()
        {
            string a = PastPrologue("q2");
            string shown = Do("press quest_btn", "show");
            // Before any difficulty is pressed, the brief is that of Ruined Village at recommended
            // level 1.
            Shows(shown, "GoalValue: Ruined Village", "EXPValue: 60", "GoldValue: 150", "RecommendLevelValue: Recommended level 1");
            // L2 is locked by a clear and L5 by level; each refusal shows a toast naming what is
            // missing and leaves the brief as it was, so EXP stays 60.
            Do("press L2");
            Assert.Equal("Clear Ruined Village 1 first.", Toast());
            Do("press L5");
            Assert.Equal("Requires level 3.", Toast());
            Assert.Equal("60", Shown("EXPValue"));
        }

        [Fact]
        public void Q4_QuestGuide_ShowsMonstersAndGear()
        {
            string a = PastPrologue("q4");
            string shown = Do("press quest_btn", "press Guide", "show");
            Assert.Equal("Ruined Village Novice", Shown("questName"));
            Shows(shown, "Name: Deadman", "Name: Undead Soldier", "Name: Novice Helm", "Button: Equipped", "Button: Manufacture");
            // A level 1 player is refused by level before anything is made.
            Do("press Button " + Button("Manufacture"));
            Assert.Equal("Requires level 3.", Toast());

            // Made through the guide's confirm from a spare Novice Armour, then equipped.
            Cleared(a, 20001);
            // The server gets exp and three item stacks, and Login reloads them so the guide sees
            // them.
            Server(s => { Char(a).exp = 1000; s.AddItem(Char(a), 55000, 1); s.AddItem(Char(a), 90001, 5); s.AddItem(Char(a), 90000, 2); });
            Login(a);
            Do("press quest_btn", "press Guide");
            Do("press Button " + Button("Manufacture"), "press ManufactureItem 1", "press make");
            Assert.Equal("Leather Armour", Shown("item_name"));
            Do("press close");
            Assert.Null(Shown("item_name"));
            Do("press Button " + Button("Equip"));
            // After equipping, six guide buttons read Equipped, and the made armour, item 55001,
            // is equipped on the server as well.
            Assert.Equal(6, dfControl.VisibleControls().Count(c => c.name == "Button" && c.ShownText == "Equipped"));
            Assert.Equal(BMNet.InventoryData.ITEM_STATE.EQUIP, Char(a).inven.Values.Single(i => i.item_index == 55001).item_state);

            // Cliff at Dawn asks for Iron weapons: with no Iron Gauntlet, the owned Iron Lance stands in.
            Cleared(a, 20005);
            Server(s => s.AddItem(Char(a), 41000, 1));
            Login(a);
            // strip 2 brings the act holding Cliff at Dawn into view before its guide is opened.
            Do("press quest_btn", "type strip 2", "press Guide");
            Assert.Contains("Name: Iron Lance", Do("show"));
            Do("press Button " + Button("Equip"));
            Assert.Equal(BMNet.InventoryData.ITEM_STATE.EQUIP, Char(a).inven.Values.Single(i => i.item_index == 41000).item_state);
        }

        static int Button(string text)
        {
            // Returns the index among visible Button controls only, the index the "press Button n"
            // command is given; FindIndex yields -1 when no button shows the text.
            return dfControl.VisibleControls().Where(c => c.name == "Button").ToList().FindIndex(c => c.ShownText == text);
        }

        [Fact]
        public void Q5_Episode_OpensItsStory()
        {
            string a = Unique("q5-");
            ToCamp(a, Unique("Q5a"));
            // Before 20002 is cleared there is no Read control, so the press reports the missing
            // control.
            Assert.Contains("no control Read to press", Do("press quest_btn", "press Read"));
            Cleared(a, 20002);
            // Exp is raised on the server together with the clear, then Login makes the client
            // reload both.
            Server(s => Char(a).exp = 100);
            Login(a);
            Do("press quest_btn", "press Read");
            Assert.Equal("A lone survivor tells of the night the village fell.", Shown("Contents"));
            Do("press OK");
            Assert.Null(Shown("Contents"));
        }

        [Fact]
        public void Q6_ReplayThePrologue_GoesToItsMap()
        {
            string a = Unique("q6-");
            ToCamp(a, Unique("Q6a"));
            loaded.Clear();
            // Replay loads Loading and then the prologue map RuinVillage01.
            Do("press quest_btn", "press Replay", "wait 2");
            Assert.Equal(new[] { "Loading", "RuinVillage01" }, loaded.Take(2));
            Assert.Equal(QuestType.Prologue, GameMgr.quest_data.QuestType);
            // The server's play record starts at quest 20000, the prologue.
            Assert.Equal(20000, Char(a).play.quest_index);
        }
    }
}
