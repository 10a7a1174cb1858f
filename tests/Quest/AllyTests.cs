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
            // One NPC index for each of the five quest levels, so the level played makes no
            // difference.
            return QuestMap.Open(build: m => QuestMap.Group<NPCSpawner>(new Vector3(-30, 0, 0), 6, "Spawn").npc = new[] { npc, npc, npc, npc, npc });
        }

        // A corrupt (enemy player) group at (0,0,-30), a key group or not, whose main CorruptSpawner (UID 1) spawns the corrupt the
        // server sent: none in a quest; the target the server chose in a salvation that map starts in the blood pact.
        static QuestMap CorruptMap(bool key, QuestMap map = null)
        {
            System.Action<GameObject> build = m =>
            {
                CorruptSpawner spawner = QuestMap.Group<CorruptSpawner>(new Vector3(0, 0, -30), 1, "OnAttack");
                spawner.is_main = true;
                // is_key sits on the group's Mother, the spawner's parent.
                spawner.transform.parent.GetComponent<Mother>().is_key = key;
            };
            if (map == null) return QuestMap.Open(build: build);
            // A hide_end in the past means the player is not hiding, so Salvation starts with no
            // prompt.
            return map.Start(build: build, setup: (s, c) => { c.bloodpact = true; c.exp = 4500; c.hide_end = System.DateTime.UtcNow.AddMinutes(-1); },
                start: new[] { "press bloodpact_btn", "press Salvation" });
        }

        [Fact]
        public void G5_NPCJoinsAsAFriendWithItsBuff()
        {
            QuestMap map = NPCMap(11001);
            map.Play();
            map.Walk(new Vector3(-30, 0, -3));
            Assert.True(map.StepUntil(() => map.gm.Players.Exists(p => p is ComradeController), 3f));
            var npc = (ComradeController)map.gm.Players.Find(p => p is ComradeController);
            Assert.True(npc.IsFriend);
            // 35 is the NPC's 20 attack plus 15 from its buff.
            Assert.Equal(2, npc.Level);
            Assert.Equal(LayerMask.NameToLayer("player"), npc.gameObject.layer);
            Assert.Equal(20f + 15f, (float)npc.Ability.AttackPower);
            Assert.DoesNotContain(npc, map.gm.Enemies);
        }

        [Fact]
        public void G5_UnknownNPCRemovesItsSpawner()
        {
            QuestMap map = NPCMap(11999);
            map.Play();
            // An NPC index that is not known removes the spawner at Play, before the player comes
            // near.
            Assert.Null(Object.FindObjectOfType<NPCSpawner>());
            map.Walk(new Vector3(-30, 0, -3));
            Engine.Step(10);
            Assert.False(map.gm.Players.Exists(p => p is ComradeController));
        }

        // The corrupt spawner keeps its place only for a corrupt the server sent.
        [Fact]
        public void G8_CorruptSpawnerWithoutServerCorruptIsRemoved()
        {
            QuestMap map = CorruptMap(true);
            map.Play();
            Assert.Null(Object.FindObjectOfType<CorruptSpawner>());
            Assert.Empty(map.gm.Recorder.Key_Corrupt);
        }
    
        [Fact]
        public void G8_ServerCorruptJoinsAsAnEnemy()
        {
            var map = new QuestMap();
            // Another blood-pact character gives the server a target to choose.
            map.Other((s, c) => c.bloodpact = true);
            CorruptMap(false, map);
            map.Play();
            // The target the server chose is the first corrupt in the stored play.
            long target = map.Stored().play.corrupts[0];
            Assert.Contains(target, map.gm.Recorder.Key_Corrupt);
            map.Walk(new Vector3(0, 0, -27));
            Assert.True(map.StepUntil(() => map.gm.Enemies.Exists(e => e is ComradeController), 3f));
            var enemy = (ComradeController)map.gm.Enemies.Find(e => e is ComradeController);
            Assert.False(enemy.IsFriend);
            Assert.Equal(GameServer.Program.store.chars[target].name, enemy.Comrade_Name);
            Assert.Equal(LayerMask.NameToLayer("nightmare"), enemy.gameObject.layer);
        }
    }
}
