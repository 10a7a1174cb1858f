/*
 * Spawner tests on QuestMap's Mother at (0,0,20), whose MonsterSpawner holds five copies of one
 * monster index.
 */
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class SpawnTests
    {
        [Fact]
        public void G3_PlayerNearMotherSpawnsMonsterFromSpawner()
        {
            QuestMap map = QuestMap.Open();
            Engine.Step(3);
            Assert.NotNull(map.Player);
            // (0,0,15) is 5 units from the Mother, inside its area of radius 8.
            map.Walk(new Vector3(0, 0, 15));
            Assert.True(map.StepUntil(() => map.gm.Enemies.Count > 0, 5f));
            MonsterController monster = map.gm.Enemies[0];
            Assert.Equal(10001, monster.MonsterIndex);
            Assert.Equal(300f, monster.HP.health);
            Assert.Equal(Tribe.Fallen, monster.Tribe);
        }
    
        [Fact]
        public void G3_SpawnerOfUnknownMonsterIsRemovedWithItsGroup()
        {
            // With 19999 the spawner and its Mother are already gone once the quest plays, and
            // walking near spawns nothing.
            QuestMap map = QuestMap.Open(monster: 19999);
            map.Play();
            Assert.Null(Object.FindObjectOfType<MonsterSpawner>());
            Assert.Null(Object.FindObjectOfType<Mother>());
            map.Walk(new Vector3(0, 0, 15));
            Engine.Step(10);
            Assert.Empty(map.gm.Enemies);
        }
    }
}
