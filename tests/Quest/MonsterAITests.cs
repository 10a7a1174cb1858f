/*
 * Checks that a monster's behaviour tree, once its group starts combat, takes the player as target
 * and closes on him while staying alive.
 */
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class MonsterAITests
    {
        static float Flat(MoveController a, MoveController b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            // Height is dropped so only the distance along the ground is compared.
            d.y = 0;
            return d.magnitude;
        }

        // The Deadman prefab's own tree (Resources/Monster/Deadman) runs once the group starts combat.
        [Fact]
        public void G14_TreeChasesThePlayerAfterStartCombat()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            map.Walk(new Vector3(0, 0, 12));
            Assert.True(map.StepUntil(() => map.gm.Enemies.Count > 0, 5f));
            MonsterController monster = map.gm.Enemies[0];
            float start = Flat(monster, map.Player);
            Engine.RunFor(1f);
            Assert.Same(map.Player, monster.TargetController);
            // One second of chasing must close more than one unit.
            Assert.True(Flat(monster, map.Player) < start - 1f);
            Assert.True(monster.HP.IsAlive);
        }
    }
}
