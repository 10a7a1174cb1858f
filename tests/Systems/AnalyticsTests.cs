/*
 * Checks that starting a quest and then dying in it print analytics custom events carrying the
 * player and quest values.
 */
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    // B8: a quest's events reach the analytics with the header and their values.
    [Collection("Engine")]
    public class AnalyticsTests : Tests.Start.GameSession
    {
        [Fact]
        public void B8_AQuestStartedAndFailed_ReachesTheAnalytics()
        {
            ToCamp("b8-device-0001", "Tracker");
            string printed = Printed("press quest_btn", "press Start", "wait 4");
            // TotalPlayTime depends on how long the run took, so the pattern accepts any digits
            // there while every other value is fixed.
            Assert.Matches("UnityAnalytics.CustomEvent StartQuest PlayerLv=1, TotalPlayTime=[0-9]+, QuestLv=1, Gauntlet=1, Quest=1", printed);
            // The local player is killed directly rather than in combat; the wait then lets the
            // failure screen appear before Cancel is pressed.
            Object.FindObjectOfType<GameMgr>().LocalPlayer.HP.KillMySelf(false);
            printed = Printed("wait 3", "press Cancel");
            Assert.Matches("UnityAnalytics.CustomEvent FailQuest PlayerLv=1, TotalPlayTime=[0-9]+, QuestLv=1, Gauntlet=1, Die=1", printed);
        }
    }
}
