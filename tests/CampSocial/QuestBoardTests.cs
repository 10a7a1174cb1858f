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
        [Fact]
        public void Q1_QuestBoard_ShowsTheActAndItsLocks()
        {
            string a = Unique("q1-");
            ToCamp(a, Unique("Q1a"));
            Cleared(a, 20000);
            string shown = Do("call CampMgr ViewAltar", "show");
            Assert.Equal("Quest", Shown("title"));
            Assert.Contains("Label: Prologue", shown);
            Assert.Contains("Title: Ruined Village Novice", shown);
            Assert.Contains("Title: Village Outskirts Novice", shown);
            Assert.Contains("Terms: Level 2 or higher", shown);
            Assert.Contains("Terms: After clearing Village Outskirts 1", shown);
            Dictionary<int, int> cleared;
            Assert.True(SaveDataMgr.LoadUserDictionaryData("?tag=CLEARQUEST", out cleared));
            Assert.Contains(20000, cleared.Keys);
            Assert.Contains("Title: Grassland Novice", Do("type strip 1", "show"));
        }

        [Fact]
        public void Q2_Difficulty_ShowsTheBriefOrWhatIsMissing()
        {
            string a = Unique("q2-");
            ToCamp(a, Unique("Q2a"));
            Cleared(a, 20000);
            string shown = Do("call CampMgr ViewAltar", "show");
            Assert.Contains("GoalValue: Ruined Village", shown);
            Assert.Contains("EXPValue: 60", shown);
            Assert.Contains("GoldValue: 150", shown);
            Assert.Contains("RecommendLevelValue: Recommended level 1", shown);
            Do("press L2");
            Assert.Equal("Clear Ruined Village 1 first.", Toast());
            Do("press L5");
            Assert.Equal("Requires level 3.", Toast());
            Assert.Equal("60", Shown("EXPValue"));
        }

        [Fact]
        public void Q3_StartAQuest_GoesToItsMap()
        {
            string a = Unique("q3-");
            ToCamp(a, Unique("Q3a"));
            Cleared(a, 20000);
            GameServer.Play before = Char(a).play;
            Do("call CampMgr ViewAltar");
            Assert.Contains("no control Start to press", Do("press Start 1"));
            Assert.Same(before, Char(a).play);

            loaded.Clear();
            Do("press Start");
            Assert.Equal(new[] { "Loading", "RuinVillage02" }, loaded.Take(2));
            Assert.Equal(20001, GameMgr.quest_data.Index);
            Assert.Equal(20001, Char(a).play.quest_index);
            int act;
            Assert.True(SaveDataMgr.LoadUserData("?tag=LASTACT", out act));
            Assert.Equal(1, act);
        }

        [Fact]
        public void Q4_QuestGuide_ShowsMonstersAndGear()
        {
            string a = Unique("q4-");
            ToCamp(a, Unique("Q4a"));
            Cleared(a, 20000);
            string shown = Do("call CampMgr ViewAltar", "press Guide", "show");
            Assert.Equal("Ruined Village Novice", Shown("questName"));
            Assert.Contains("Name: Deadman", shown);
            Assert.Contains("Name: Undead Soldier", shown);
            Assert.Contains("Name: Novice Helm", shown);
            Assert.Contains("Button: Equipped", shown);
            Assert.Contains("Button: Manufacture", shown);
            Do("press Button " + Button("Manufacture"));
            Assert.Equal("Requires level 3.", Toast());

            Server(s => s.AddItem(Char(a), 55001, 1));
            Login(a);
            Do("call CampMgr ViewAltar", "press Guide");
            Do("press Button " + Button("Equip"));
            Assert.Equal(6, dfControl.VisibleControls().Count(c => c.name == "Button" && c.ShownText == "Equipped"));
            Assert.Equal(BMNet.InventoryData.ITEM_STATE.EQUIP, Char(a).inven.Values.Single(i => i.item_index == 55001).item_state);
        }

        static int Button(string text)
        {
            return dfControl.VisibleControls().Where(c => c.name == "Button").ToList().FindIndex(c => c.ShownText == text);
        }

        [Fact]
        public void Q5_Episode_OpensItsStory()
        {
            string a = Unique("q5-");
            ToCamp(a, Unique("Q5a"));
            Assert.Contains("no control Read to press", Do("call CampMgr ViewAltar", "press Read"));
            Cleared(a, 20002);
            Server(s => Char(a).exp = 100);
            Login(a);
            Do("call CampMgr ViewAltar", "press Read");
            Assert.Equal("A lone survivor tells of the night the village fell.", Shown("Contents"));
        }

        [Fact]
        public void Q6_ReplayThePrologue_GoesToItsMap()
        {
            string a = Unique("q6-");
            ToCamp(a, Unique("Q6a"));
            loaded.Clear();
            Do("call CampMgr ViewAltar", "press Replay", "wait 2");
            Assert.Equal(new[] { "Loading", "RuinVillage01" }, loaded.Take(2));
            Assert.Equal(QuestType.Prologue, GameMgr.quest_data.QuestType);
            Assert.Equal(20000, Char(a).play.quest_index);
        }
    }
}
