using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class DamageTests
    {
        // The player stands 1.5 m from the spawned Deadman, the two facing each other.
        static MonsterController Face(QuestMap map)
        {
            map.Play();
            map.Walk(new Vector3(0, 0, 18.5f));
            Assert.True(map.StepUntil(() => map.gm.Enemies.Count > 0, 5f));
            MonsterController monster = map.gm.Enemies[0];
            monster.GetComponent<global::BehaviorTree>().DisableBehavior();
            monster.GetComponent<NavMeshAgent>().Stop();
            monster.transform.position = new Vector3(0, 0, 20);
            monster.transform.rotation = Quaternion.LookRotation(Vector3.back);
            map.Player.transform.position = new Vector3(0, 0, 18.5f);
            map.Player.transform.rotation = Quaternion.LookRotation(Vector3.forward);
            return monster;
        }

        static float Hit(MoveController attacker, MoveController victim, string action)
        {
            float before = victim.HP.health;
            attacker.PlayAction(action);
            Engine.RunFor(0.3f);
            return before - victim.HP.health;
        }

        [Fact]
        public void G15_CriticalHitDoesMoreDamageAndMakesGroggy()
        {
            QuestMap map = QuestMap.Open();
            try
            {
                MonsterController monster = Face(map);
                map.Player.Ability.CriticalRate = 0;
                float normal = Hit(map.Player, monster, "Attack_1");
                Assert.True(normal > 0f);
                Assert.True(monster.Status.IsGroggy);
                map.Player.Ability.CriticalRate = 10000;
                float critical = Hit(map.Player, monster, "Attack_1");
                Assert.InRange(critical, normal * 1.3f - 1f, normal * 1.3f + 1f);
            }
            finally { map.Close(); }
        }

        [Fact]
        public void G15_GuardFacingTheAttackerBlocksTheHit()
        {
            QuestMap map = QuestMap.Open();
            try
            {
                MonsterController monster = Face(map);
                Animator animator = map.Player.GetComponentInChildren<Animator>();
                float open = Hit(monster, map.Player, "Attack_1_1");
                Assert.True(open > 0f);
                animator.Play("Base Layer.GuardIdle");
                float guarded = Hit(monster, map.Player, "Attack_1_1");
                Assert.True(guarded < open);
            }
            finally { map.Close(); }
        }
    }
}
