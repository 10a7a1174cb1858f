/*
 * Tests the achievement screen from the camp: its tabs, claiming rewards, and how progress reaches
 * the server. Friend progress is uploaded by the client, while level and quest progress are
 * counted by the server. Every device and nickname gets a Unique suffix, because all players share
 * the one server. Server state is seeded through ToCamp's setup callback, and rows are read
 * through InRow and Row, which find a control by the Name label in its row.
 */
using System;
using System.IO;
using System.Linq;
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.CampSocial
{
    [Collection("Engine")]
    public class AchievementTests : CampSocialSession
    {
        [Fact]
        public void A1_ViewAchievements_EventAndDailyTabs()
        {
            ToCamp(Unique("a1-"), Unique("A1a"));
            string shown = Do("press achievement_btn", "show");
            // A single login already completes the welcome event, so its progress reads 1 / 1.
            Shows(shown, "Name: Welcome event", "Progress: 1 / 1", "Reward: [sprite \"Icon_Gem\"] 10");   // the login counts
            Assert.Equal("Google Play Achievements", Shown("branding"));
            // strip selects a tab; strip 1 holds the daily rows.
            shown = Do("type strip 1", "show");
            Assert.Equal("1 / 1", InRow("Progress", "Daily visit"));
            Assert.Equal("0 / 3", InRow("Progress", "Daily hunt"));
        }

        [Fact]
        public void A2_ClaimRewards_OnlyOnceReached()
        {
            string a = Unique("a2-");
            // Achievement 2004 is seeded at count 1, which fills Comrades at 1 / 1 and lights the
            // alarm.
            ToCamp(a, Unique("A2a"), (s, c) => c.achieves[2004] = new MyAchievementData { index = 2004, grade = 1, count = 1 });
            Assert.True(Visible("achievement_alram"));
            Do("press achievement_btn", "type strip 1");
            // Daily hunt is at 0 / 3, so it has no claim button and the press reports no control;
            // gold is still 1,000.
            Assert.Contains("no control Button to press", Do("press Button " + Row("Button", "Daily hunt")));
            Assert.Equal("1,000", Shown("gold"));
            Do("press Button " + Row("Button", "Daily visit"));
            // Claiming Daily visit adds 300 gold (1,000 to 1,300).
            Assert.Equal("1,300", Shown("gold"));

            Do("type strip 3");
            Assert.Equal("1 / 1", InRow("Progress", "Comrades"));
            // Claiming Comrades adds 500 gold (1,300 to 1,800), marks 2004 completed on the
            // server, and turns its button into Complete.
            Do("press Button " + Row("Button", "Comrades"));
            Assert.Equal("You received the reward.Goldx500", Toast());
            Assert.Equal("1,800", Shown("gold"));
            Assert.True(Char(a).achieves[2004].completed);
            Assert.Equal("Complete", InRow("Button", "Comrades"));

            Do("type strip 0");
            Do("press Button " + Row("Button", "Welcome event"));
            Assert.Equal("You received the reward.Gemx10", Toast());
            Assert.Equal("10", Shown("gem"));
            // Once the Welcome event gems are claimed too, the alarm goes off.
            Assert.False(Visible("achievement_alram"));
        }

        [Fact]
        public void A3_Progress_TheClientUploadsFriendsTheServerCountsLevelAndClears()
        {
            string a = Unique("a3a-"), b = Unique("a3b-");
            NewPlayer(b, Unique("A3b"));
            // In setup, b has a pending request to a, exp 600 makes a level 4, and quests 20000,
            // 20001, 20002 and 20004 are recorded as cleared.
            ToCamp(a, Unique("A3a"), (s, c) => { Requested(b, a); c.exp = 600; foreach (int q in new[] { 20000, 20001, 20002, 20004 }) Cleared(a, q); });
            // Achievement 2004 counts only once the client accepts the request: 0 before, 1 after.
            Assert.Equal(0, Char(a).achieves[2004].count);
            Do("press friends_btn", "type strip 2", "press Accept");
            Assert.Equal(1, Char(a).achieves[2004].count);
            Do("press Back", "press achievement_btn", "type strip 3");
            Assert.Equal("1 / 1", InRow("Progress", "Comrades"));
            Do("type strip 2");
            Assert.Equal("2 / 2", InRow("Progress", "Growing up 1"));   // level 4
            Assert.Equal("0 / 1", InRow("Progress", "Into the den"));

            // The second quest card starts and KeyMotherEnd ends it. Quest 20005 then shows as
            // played, and the server counts achievement 2003 once.
            Do("press Back", "press quest_btn", "type strip 1", "press Start 1", "wait 4", "call GameMgr KeyMotherEnd", "wait 6");
            Assert.Equal(20005, GameMgr.quest_data.Index);
            Assert.Equal(1, Char(a).achieves[2003].count);
            Assert.Contains(Player.Instance.AchievementMgr.GetCompleteAchievements(), x => x.Index == 2003);
        }

        [Fact]
        public void A4_GooglePlayAchievements_OnlyWithAnAccount()
        {
            string a = Unique("a4-");
            // Console output is captured to look for the ShowAchievementsUI call and restored in
            // finally, even when an assertion fails.
            var log = new StringWriter();
            TextWriter was = Console.Out;
            Console.SetOut(log);
            try
            {
                ToCamp(a, Unique("A4a"));
                Do("press achievement_btn", "press googleplay");
                // Without a Google Play account the button prints nothing.
                Assert.DoesNotContain("ShowAchievementsUI", log.ToString());

                // The same device reboots with an account set and logs in, after which the button
                // prints the call.
                Boot(a);
                Environment.SetEnvironmentVariable("GOOGLE_PLAY_ACCOUNT", "g-" + a + ":A4 Player");
                Do("press sns_login", "press achievement_btn", "press googleplay");
            }
            finally { Console.SetOut(was); }
            Assert.Contains("GooglePlayManager: ShowAchievementsUI", log.ToString());
        }
    }
}
