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
            return QuestMap.Open(build: m =>
            {
                var mother_go = new GameObject("NPCMother");
                mother_go.transform.position = new Vector3(-30, 0, 0);
                SphereCollider area = mother_go.AddComponent<SphereCollider>();
                area.radius = 8f;
                area.isTrigger = true;
                Mother mother = mother_go.AddComponent<Mother>();
                NPCSpawner spawner = new GameObject("NPCSpawner").AddComponent<NPCSpawner>();
                spawner.transform.parent = mother_go.transform;
                spawner.transform.localPosition = Vector3.zero;
                spawner.UID = 6;
                spawner.npc = new[] { npc, npc, npc, npc, npc };
                mother.InAttackDistance = new[] { new ComponentBinding(spawner, "Spawn") };
                Placeholder.FillAll(mother_go);
            });
        }

        [Fact]
        public void G5_NPCJoinsAsAFriendWithItsBuff()
        {
            QuestMap map = NPCMap(11001);
            try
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
            finally { map.Close(); }
        }

        [Fact]
        public void G5_UnknownNPCRemovesItsSpawner()
        {
            QuestMap map = NPCMap(11999);
            try
            {
                map.Play();
                Assert.Null(Object.FindObjectOfType<NPCSpawner>());
                map.Walk(new Vector3(-30, 0, -3));
                Engine.Step(10);
                Assert.False(map.gm.Players.Exists(p => p is ComradeController));
            }
            finally { map.Close(); }
        }

        // A corrupt (enemy player) group: the spawner keeps its place only for a corrupt the server sent.
        [Fact]
        public void G8_CorruptSpawnerWithoutServerCorruptIsRemoved()
        {
            QuestMap map = QuestMap.Open(build: m =>
            {
                var mother_go = new GameObject("CorruptMother");
                mother_go.transform.position = new Vector3(0, 0, -30);
                mother_go.AddComponent<SphereCollider>().isTrigger = true;
                Mother mother = mother_go.AddComponent<Mother>();
                mother.is_key = true;
                CorruptSpawner spawner = new GameObject("CorruptSpawner").AddComponent<CorruptSpawner>();
                spawner.transform.parent = mother_go.transform;
                spawner.UID = 7;
                spawner.is_main = true;
                mother.InAttackDistance = new[] { new ComponentBinding(spawner, "OnAttack") };
                Placeholder.FillAll(mother_go);
            });
            try
            {
                map.Play();
                Assert.Null(Object.FindObjectOfType<CorruptSpawner>());
                Assert.Empty(map.gm.Recorder.Key_Corrupt);
            }
            finally { map.Close(); }
        }
    
        [Fact]
        public void G8_ServerCorruptJoinsAsAnEnemy()
        {
            var corrupt = new CharacterData { character_sn = 88, character_name = "corrupt" };
            foreach (int index in new[] { 30000, 55000, 60000, 65000, 70000, 75000 })
                corrupt.wear_item.Add(new WearItemData { item_index = index });
            QuestMap map = QuestMap.Open(server_data: q => q.comrade_data.Add(new SpawnComradeData { uid = 7, spawner_type = SpawnerType.Corrupt, comrade_data = corrupt }), build: m =>
            {
                var mother_go = new GameObject("CorruptMother");
                mother_go.transform.position = new Vector3(0, 0, -30);
                SphereCollider area = mother_go.AddComponent<SphereCollider>();
                area.radius = 8f;
                area.isTrigger = true;
                Mother mother = mother_go.AddComponent<Mother>();
                CorruptSpawner spawner = new GameObject("CorruptSpawner").AddComponent<CorruptSpawner>();
                spawner.transform.parent = mother_go.transform;
                spawner.transform.localPosition = Vector3.zero;
                spawner.UID = 7;
                spawner.is_main = true;
                mother.InAttackDistance = new[] { new ComponentBinding(spawner, "OnAttack") };
                Placeholder.FillAll(mother_go);
            });
            try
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
            finally { map.Close(); }
        }
    }
}
