/*
 * Exercises the camp post box end to end: each test seeds posts or players on the server, drives
 * the UI with scripted presses, and checks both what is shown and what the server stored for the
 * character. NextDay is the shared setup, and it creates the judging player first because the post
 * it sends names that character. The tests cover listing posts and clearing the new-post flag,
 * taking attachments one at a time or all at once, opening the sender's info panel, and the
 * revenge flow whose outcome is posted back to the other side.
 */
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
            // The sender must exist before ToCamp, since the Corrupt post passed to s.Post names
            // Char(b) as its sender.
            NewPlayer(b, nb);
            // last_login is moved back inside the setup callback, before the login it precedes;
            // the Corrupt post carries no attachment (None, 0).
            ToCamp(a, Unique("Pa"), (s, c) => { c.last_login = DateTime.UtcNow.AddDays(-1); s.Post(c, PostSendType.Corrupt, PostAttachType.None, 0, Char(b)); });
        }

        [Fact]
        public void P1_ReadMail_ListsEachPost()
        {
            string a = Unique("p1a-"), nb = Unique("P1b");
            NextDay(a, Unique("p1b-"), nb);
            // The flag must be true before the list is opened; the same test then expects opening
            // it to clear the flag and hide post_alram.
            Assert.True(Player.Instance.new_post);
            // Back comes first only in the tests that use NextDay, before post_btn can be pressed.
            string shown = Do("press Back", "press post_btn", "show");
            // The attendance post lists its Gold x100, while the judgement post, having no
            // attachment, is checked by name only.
            Shows(shown, "Name: Daily attendance reward", "Count: Gold x100", "Name: " + nb + " judged you in a salvation.");
            Assert.False(Player.Instance.new_post);
            Assert.Null(Shown("post_alram"));
        }

        [Fact]
        public void P2_TakeAttachments_OneThenAll()
        {
            string a = Unique("p2a-");
            // Three posts with one attach type each; with 100 attendance gold, the 1,100 checked
            // below means 1,000 gold before receiving.
            ToCamp(a, Unique("P2a"), (s, c) => { s.Post(c, PostSendType.Attend, PostAttachType.Gold, 100, null); s.Post(c, PostSendType.RankReward, PostAttachType.Gem, 5, null); s.Post(c, PostSendType.Other, PostAttachType.Bone, 7, null); });
            Do("press post_btn");
            // Row picks which Receive control to press, here the one on the attendance post.
            Do("press Receive " + Row("Receive", "Daily attendance reward"));
            Assert.Equal("You received the reward.", Toast());
            Assert.Equal("1,100", Shown("gold"));
            // Two Receive buttons remain, for the gem and bone posts; the received post has left
            // the list.
            Assert.Equal(2, dfControl.VisibleControls().Count(c => c.name == "Receive"));

            // all_receive takes both remaining attachments: 5 gems, and 7 bones on top of 100
            // gives 107.
            Do("press all_receive");
            Assert.Equal("5", Shown("gem"));
            Assert.Equal("107", Shown("bone"));
            // Receiving removes the posts from the server's copy too, not only from the list.
            Assert.Empty(Char(a).posts);
            Assert.Null(Shown("Receive"));
        }

        [Fact]
        public void P3_ViewTheSender_ShowsHisGear()
        {
            string a = Unique("p3a-"), nb = Unique("P3b");
            NextDay(a, Unique("p3b-"), nb);
            Do("press Back", "press post_btn");
            // Info on the row matching nb opens user_tip for the sender, showing his gear.
            string shown = Do("press Info " + Row("Info", nb), "show");
            Assert.Equal(nb + "'s information", Shown("user_tip"));
            Assert.Contains("Name: Novice Gauntlet", shown);
            // infoStrip 1 switches the tip to the strip with the sender's salvation rank, 0 for a
            // new player.
            Assert.Contains("SalvationValue: Rank 0 (0)", Do("type infoStrip 1", "show"));
            Do("press close");
            Assert.Null(Shown("user_tip"));
        }

        [Fact]
        public void P4_TakeRevenge_StartsTheSalvationQuestAndItsEndIsPostedToTheTarget()
        {
            string a = Unique("p4a-"), b = Unique("p4b-"), na = Unique("P4a"), nb = Unique("P4b");
            NewPlayer(b, nb);
            // With bloodpact set and an hour of hiding left, Revenge first asks for confirmation
            // because starting cancels the hiding.
            ToCamp(a, na, (s, c) => { s.Post(c, PostSendType.Corrupt, PostAttachType.None, 0, Char(b)); c.bloodpact = true; c.hide_end = DateTime.UtcNow.AddHours(1); });
            Do("press post_btn");
            Assert.Contains("Starting this cancels your hiding. Continue?", Do("press Revenge", "show"));
            // Closing the confirmation must leave the post in place and start no match.
            Do("press Close");
            Assert.Single(Char(a).posts);
            Assert.Empty(Char(a).matches);

            // loaded is emptied so that the scene loads caused by this Revenge alone can be
            // checked, beginning with Loading.
            loaded.Clear();
            Do("press Revenge", "press OK");
            Assert.NotNull(GameMgr.salvation);
            // The revenge quest is any of three indexes, 29900 to 29902.
            Assert.InRange(GameMgr.quest_data.Index, 29900, 29902);
            Assert.Equal(QuestType.SalvationRevenge, GameMgr.quest_data.QuestType);
            Assert.Equal("Loading", loaded.First());
            // Starting consumes the Corrupt post and records b as a's only match.
            Assert.DoesNotContain(Char(a).posts, p => p.post_type == (int)PostSendType.Corrupt);
            Assert.Equal(Char(b).character_sn, Char(a).matches.Single().character_sn);

            // lost: the target may take revenge in turn; won: the target only hears of it
            Do("wait 4");
            // Killing a's own player ends the salvation as lost, which is what gives b a post
            // offering Revenge below.
            UnityEngine.Object.FindObjectOfType<GameMgr>().LocalPlayer.HP.KillMySelf(false);
            Do("wait 4");
            // b needs the blood pact set on the server before logging in, or Revenge could not
            // start.
            Server(s => Char(b).bloodpact = true);
            Login(b);
            Do("press post_btn");
            Assert.Contains("Name: " + na + " failed to take revenge on you.", Do("show"));
            // Calling KeyMotherEnd directly ends b's quest as if the key group fell, counting as a
            // won revenge.
            Do("press Revenge", "wait 4", "call GameMgr KeyMotherEnd", "wait 3");
            // a's only post is now of type Revenge.
            Assert.Equal((int)PostSendType.Revenge, Char(a).posts.Single().post_type);
            Login(a);
            Do("press post_btn");
            Assert.Contains("Name: " + nb + " took revenge on you.", Do("show"));
        }
    }
}
