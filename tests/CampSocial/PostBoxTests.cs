using System;
using System.Linq;
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.CampSocial
{
    [Collection("Engine")]
    public class PostBoxTests : CampSocialSession
    {
        // The player comes back the next day (the server posts the attendance gold) and finds a post from the player who judged him.
        void NextDay(string a, string b, string nb)
        {
            NewPlayer(b, nb);
            ToCamp(a, Unique("Pa"), (s, c) => { c.last_login = DateTime.UtcNow.AddDays(-1); s.Post(c, PostSendType.QUEST_SALVATION, PostAttachType.None, 0, Char(b)); });
        }

        [Fact]
        public void P1_ReadMail_ListsEachPost()
        {
            string a = Unique("p1a-"), nb = Unique("P1b");
            NextDay(a, Unique("p1b-"), nb);
            Assert.True(Player.Instance.new_post);
            string shown = Do("call CampMgr HideSection", "call CampMgr ViewPost", "show");
            Shows(shown, "Name: Daily attendance reward", "Count: Gold x100", "Name: " + nb + " judged you in a salvation.");
            Assert.False(Player.Instance.new_post);
            Assert.Null(Shown("post_alram"));
        }

        [Fact]
        public void P2_TakeAttachments_OneThenAll()
        {
            string a = Unique("p2a-");
            ToCamp(a, Unique("P2a"), (s, c) => { s.Post(c, PostSendType.Attend, PostAttachType.Gold, 100, null); s.Post(c, PostSendType.RankReward, PostAttachType.Gem, 5, null); s.Post(c, PostSendType.Other, PostAttachType.Bone, 7, null); });
            Do("call CampMgr ViewPost");
            Do("press Receive " + Row("Receive", "Daily attendance reward"));
            Assert.Equal("You received the reward.", Toast());
            Assert.Equal("1,100", Shown("gold"));
            Assert.Equal(2, dfControl.VisibleControls().Count(c => c.name == "Receive"));

            Do("press all_receive");
            Assert.Equal("55", Shown("gem"));
            Assert.Equal("107", Shown("bone"));
            Assert.Empty(Char(a).posts);
            Assert.Null(Shown("Receive"));
        }

        [Fact]
        public void P3_ViewTheSender_ShowsHisGear()
        {
            string a = Unique("p3a-"), nb = Unique("P3b");
            NextDay(a, Unique("p3b-"), nb);
            Do("call CampMgr HideSection", "call CampMgr ViewPost");
            string shown = Do("press Info " + Row("Info", nb), "show");
            Assert.Equal(nb + "'s information", Shown("user_tip"));
            Assert.Contains("Name: Novice Gauntlet", shown);
            Assert.Contains("SalvationValue: Rank 0 (0)", Do("type infoStrip 1", "show"));
            Do("press close");
            Assert.Null(Shown("user_tip"));
        }

        [Fact]
        public void P4_TakeRevenge_StartsTheSalvationQuest()
        {
            string a = Unique("p4a-"), b = Unique("p4b-");
            NewPlayer(b, Unique("P4b"));
            ToCamp(a, Unique("P4a"), (s, c) => { s.Post(c, PostSendType.QUEST_SALVATION, PostAttachType.None, 0, Char(b)); c.bloodpact = true; c.hide_end = DateTime.UtcNow.AddHours(1); });
            Do("call CampMgr ViewPost");
            Assert.Contains("Starting this cancels your hiding. Continue?", Do("press Revenge", "show"));
            Do("press Close");
            Assert.Single(Char(a).posts);
            Assert.Empty(Char(a).matches);

            loaded.Clear();
            Do("press Revenge", "press OK");
            Assert.NotNull(GameMgr.salvation);
            Assert.InRange(GameMgr.quest_data.Index, 29900, 29902);
            Assert.Equal("Loading", loaded.First());
            Assert.DoesNotContain(Char(a).posts, p => p.post_type == (int)PostSendType.QUEST_SALVATION);
            Assert.Equal(Char(b).character_sn, Char(a).matches.Single().character_sn);
        }
    }
}
