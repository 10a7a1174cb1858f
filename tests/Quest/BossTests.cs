using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class BossTests
    {
        /// <summary>
        /// Shared by the server's boss data and the client spawner, so both refer to the same boss.
        /// </summary>
        const int BossUID = 5;

        // A second group at (40,0,0) whose BossSpawner spawns Aker (10101); the server keeps the boss's head part item.
        static QuestMap BossMap()
        {
            return QuestMap.Open(setup: (s, c) =>
            {
                var map = new Res_CreateQuest();
                var boss = new SpawnBossData { uid = BossUID, spawner_type = SpawnerType.Boss, parts1_item = new ItemData { item_index = 90002, item_count = 1 } };
                boss.drop_items.Add(new ItemData { item_index = 90000, item_count = 5 });
                map.boss_data.Add(boss);
                // The boss data replaces the server's map data for quest 20001.
                s.maps[20001] = map;
            }, build: m => QuestMap.Group<BossSpawner>(new Vector3(40, 0, 0), BossUID, "OnAttack").monster_index = new[] { 10101, 10101, 10101, 10101, 10101 });
        }

        [Fact]
        public void G12_BreakingTheGroggyBossHeadDropsItsPart()
        {
            QuestMap map = BossMap();
            map.Play();
            map.Walk(new Vector3(40, 0, -3));
            Assert.True(map.StepUntil(() => map.gm.Enemies.Exists(e => e is BossController), 5f));
            BossController boss = (BossController)map.gm.Enemies.Find(e => e is BossController);
            // The boss is held in place facing the player so that every swing can reach it.
            map.Hold(boss, new Vector3(40, 0, 0), Vector3.back, new Vector3(40, 0, -2.5f));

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

            // the part attack motion plays and ends: the part breaks and drops the server's head item, which the player picks up
            map.Press("picker");
            // Only the head part item drops here, not the five 90000 in drop_items.
            Assert.Equal(1, map.gm.Recorder.PartAttackCount);
            Assert.Equal(90002, Assert.Single(map.gm.Recorder.DropItems).item_index);
        }
    }
}
