/*
 * Measures hit damage as the drop in the victim's health over 0.3 seconds after one attack action.
 * The tests check that a critical hit does about 1.3 times normal damage and leaves the monster
 * groggy, and that a player guarding toward the attacker takes less.
 */
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class DamageTests
    {
        static float Hit(MoveController attacker, MoveController victim, string action)
        {
            // A hit landing later than 0.3 seconds into the motion would read as 0 damage.
            float before = victim.HP.health;
            attacker.PlayAction(action);
            Engine.RunFor(0.3f);
            return before - victim.HP.health;
        }

        [Fact]
        public void G15_CriticalHitDoesMoreDamageAndMakesGroggy()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f), Vector3.back);
            // CriticalRate 0 rules out criticals; the 10000 below is expected to make the hit
            // critical.
            map.Player.Ability.CriticalRate = 0;
            float normal = Hit(map.Player, monster, "Attack_1");
            Assert.True(normal > 0f);
            Assert.True(monster.Status.IsGroggy);
            map.Player.Ability.CriticalRate = 10000;
            float critical = Hit(map.Player, monster, "Attack_1");
            // A 1-point margin around 1.3 times: a normal hit of 20 expects 25 to 27.
            Assert.InRange(critical, normal * 1.3f - 1f, normal * 1.3f + 1f);
        }

        [Fact]
        public void G15_GuardFacingTheAttackerBlocksTheHit()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f), Vector3.back);
            float open = Hit(monster, map.Player, "Attack_1_1");
            Assert.True(open > 0f);
            map.Press("Guard");
            float guarded = Hit(monster, map.Player, "Attack_1_1");
            Assert.True(guarded < open);
        }
    }
}
