using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class BossTests
    {
        const int BossUID = 5;

        // A second group at (40,0,0) whose BossSpawner spawns Aker (10101); the server gives its head part item.
        static QuestMap BossMap()
        {
            return QuestMap.Open(server_data: q =>
            {
                var boss = new SpawnBossData { uid = BossUID, spawner_type = SpawnerType.Boss, parts1_item = new ItemData { item_index = 90002, item_count = 1 } };
                boss.drop_items.Add(new ItemData { item_index = 90000, item_count = 5 });
                q.boss_data.Add(boss);
            }, build: m =>
            {
                var mother_go = new GameObject("BossMother");
                mother_go.transform.position = new Vector3(40, 0, 0);
                SphereCollider area = mother_go.AddComponent<SphereCollider>();
                area.radius = 8f;
                area.isTrigger = true;
                Mother mother = mother_go.AddComponent<Mother>();
                BossSpawner spawner = new GameObject("BossSpawner").AddComponent<BossSpawner>();
                spawner.transform.parent = mother_go.transform;
                spawner.transform.localPosition = Vector3.zero;
                spawner.UID = BossUID;
                spawner.monster_index = new[] { 10101, 10101, 10101, 10101, 10101 };
                mother.InAttackDistance = new[] { new ComponentBinding(spawner, "OnAttack") };
                Placeholder.FillAll(mother_go);
            });
        }

        [Fact]
        public void G12_BreakingTheGroggyBossHeadDropsItsPart()
        {
            QuestMap map = BossMap();
            try
            {
                map.Play();
                map.Walk(new Vector3(40, 0, -3));
                Assert.True(map.StepUntil(() => map.gm.Enemies.Exists(e => e is BossController), 5f));
                BossController boss = (BossController)map.gm.Enemies.Find(e => e is BossController);
                boss.GetComponent<global::BehaviorTree>().DisableBehavior();
                boss.GetComponent<NavMeshAgent>().Stop();
                boss.transform.position = new Vector3(40, 0, 0);
                boss.transform.rotation = Quaternion.LookRotation(Vector3.back);
                map.Player.transform.position = new Vector3(40, 0, -2.5f);
                map.Player.transform.rotation = Quaternion.LookRotation(Vector3.forward);

                // the player's motions hit until the boss is groggy
                for (int i = 0; i < 10 && !boss.Status.IsGroggy; i++)
                {
                    map.Player.PlayAction("Attack_2");
                    Engine.RunFor(0.3f);
                }
                Assert.True(boss.Status.IsGroggy);
                Animator boss_animator = boss.GetComponentInChildren<Animator>();
                Assert.Equal(Animator.StringToHash("Base Layer.Groggy"), boss_animator.GetCurrentAnimatorStateInfo(0).nameHash);
                // the boss's controller goes on to Groggy_2, whose motion shows the parts
                boss_animator.Play("Base Layer.Groggy_2");
                Engine.RunFor(0.5f);
                Assert.True(boss.GetComponentInChildren<Picker>().enabled);

                map.hud.OnTriggerHit();
                Engine.Step(2);
                Assert.Equal(1, map.gm.Recorder.PartAttackCount);
                Animator animator = map.Player.GetComponentInChildren<Animator>();
                Assert.Equal(Animator.StringToHash("Base Layer.Part_Attack"), animator.GetCurrentAnimatorStateInfo(0).nameHash);

                // the part attack motion ends: the part breaks and drops the server's head item
                animator.Play("Base Layer.Idle");
                Engine.Step(2);
                DropItem drop = Object.FindObjectOfType<DropItem>();
                Assert.NotNull(drop);
                map.Walk(new Vector3(50, 0, 0));
                map.Walk(drop.transform.position);
                Assert.Equal(90002, Assert.Single(map.gm.Recorder.DropItems).item_index);
            }
            finally { map.Close(); }
        }
    }
}
