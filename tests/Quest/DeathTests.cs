/*
 * Kills the last monster of a key group with the Skill button and follows each result: the kill
 * count, achievement 2002's count going from 9 to 10 with its banner, and the quest ending stored
 * on the server as cleared.
 */
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class DeathTests
    {
        [Fact]
        public void G16_G4_A3_KillingTheKeyGroup_RecordsTheKillShowsTheAchievementAndEndsTheQuest()
        {
            QuestMap map = QuestMap.Open(build: mother => mother.GetComponent<Mother>().is_key = true,
                setup: (s, c) => c.achieves[2002] = new MyAchievementData { index = 2002, grade = 1, count = 9 });
            MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f));
            // One health point is left so the single Skill hit kills.
            monster.HP.health = 1f;

            map.Press("Skill");
            Assert.False(monster.HP.IsAlive);
            Assert.Equal(1, map.gm.Recorder.KillMonsters[10001]);
            Assert.Equal(10, map.Stored().achieves[2002].count);
            Assert.True(map.StepUntil(() => map.hud.achievementPanel.IsVisible, 3f));
            Assert.Contains("banner: Achievement: " + Util.LocalizedNameString("2002_1"), map.Show());
            // The play record is cleared when the quest ends, which may take up to 15 seconds of
            // stepping.
            Assert.True(map.StepUntil(() => map.Stored().play == null, 15f));
            Assert.True(map.Stored().quests.ContainsKey(20001));
            Assert.Empty(map.gm.Enemies);
        }
    }
}
