using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class AllyTests
    {
        // A group at (-30,0,0) whose binding spawns the NPC of NPCSpawner (11001 on every quest level) when the player comes near.
        static QuestMap NPCMap(int npc)
        {
            return QuestMap.Open(build: m => QuestMap.Group<NPCSpawner>(new Vector3(-30, 0, 0), 6, "Spawn").npc = new[] { npc, npc, npc, npc, npc });
        }

        // A corrupt (enemy player) group at (0,0,-30), a key group or not, whose main CorruptSpawner (UID 7) spawns the corrupt the server sent.
        static QuestMap CorruptMap(bool key, System.Action<Res_CreateQuest> server_data = null)
        {
            return QuestMap.Open(server_data: server_data, build: m =>
            {
                CorruptSpawner spawner = QuestMap.Group<CorruptSpawner>(new Vector3(0, 0, -30), 7, "OnAttack");
                spawner.is_main = true;
                spawner.transform.parent.GetComponent<Mother>().is_key = key;
            });
        }

        [Fact]
        public void G5_NPCJoinsAsAFriendWithItsBuff()
        {
            using (QuestMap map = NPCMap(11001))
            {
                map.Play();
                map.Walk(new Vector3(-30, 0, -3));
                Assert.True(map.StepUntil(() => map.gm.Players.Exists(p => p is ComradeController), 3f));
                var npc = (ComradeController)map.gm.Players.Find(p => p is ComradeController);
                Assert.True(npc.IsFriend);
                Assert.Equal(2, npc.Level);
                Assert.Equal(LayerMask.NameToLayer("player"), npc.gameObject.layer);
                Assert.Equal(20f + 15f, (float)npc.Ability.AttackPower);
                Assert.DoesNotContain(npc, map.gm.Enemies);
            }
        }

        [Fact]
        public void G5_UnknownNPCRemovesItsSpawner()
        {
            using (QuestMap map = NPCMap(11999))
            {
                map.Play();
                Assert.Null(Object.FindObjectOfType<NPCSpawner>());
                map.Walk(new Vector3(-30, 0, -3));
                Engine.Step(10);
                Assert.False(map.gm.Players.Exists(p => p is ComradeController));
            }
        }

        // The corrupt spawner keeps its place only for a corrupt the server sent.
        [Fact]
        public void G8_CorruptSpawnerWithoutServerCorruptIsRemoved()
        {
            using (QuestMap map = CorruptMap(true))
            {
                map.Play();
                Assert.Null(Object.FindObjectOfType<CorruptSpawner>());
                Assert.Empty(map.gm.Recorder.Key_Corrupt);
            }
        }
    
        [Fact]
        public void G8_ServerCorruptJoinsAsAnEnemy()
        {
            var corrupt = new CharacterData { character_sn = 88, character_name = "corrupt" };
            foreach (int index in new[] { 30000, 55000, 60000, 65000, 70000, 75000 })
                corrupt.wear_item.Add(new WearItemData { item_index = index });
            using (QuestMap map = CorruptMap(false, q => q.comrade_data.Add(new SpawnComradeData { uid = 7, spawner_type = SpawnerType.Corrupt, comrade_data = corrupt })))
            {
                map.Play();
                Assert.Contains(88L, map.gm.Recorder.Key_Corrupt);
                map.Walk(new Vector3(0, 0, -27));
                Assert.True(map.StepUntil(() => map.gm.Enemies.Exists(e => e is ComradeController), 3f));
                var enemy = (ComradeController)map.gm.Enemies.Find(e => e is ComradeController);
                Assert.False(enemy.IsFriend);
                Assert.Equal("corrupt", enemy.Comrade_Name);
                Assert.Equal(LayerMask.NameToLayer("nightmare"), enemy.gameObject.layer);
            }
        }
    }
}
