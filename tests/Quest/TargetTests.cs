using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class TargetTests
    {
        // The spawned Deadman stands still at (0,0,20) facing monster_forward; the player is put at player_pos facing +z.
        static MonsterController Meet(QuestMap map, Vector3 player_pos, Vector3 monster_forward)
        {
            map.Play();
            map.Walk(new Vector3(0, 0, 18.5f));
            Assert.True(map.StepUntil(() => map.gm.Enemies.Count > 0, 5f));
            MonsterController monster = map.gm.Enemies[0];
            monster.GetComponent<global::BehaviorTree>().DisableBehavior();
            monster.GetComponent<NavMeshAgent>().Stop();
            monster.transform.position = new Vector3(0, 0, 20);
            monster.transform.rotation = Quaternion.LookRotation(monster_forward);
            map.Player.transform.position = player_pos;
            map.Player.transform.rotation = Quaternion.LookRotation(Vector3.forward);
            return monster;
        }

        [Fact]
        public void G10_CameraFocusesTheNearMonsterAndUnlocks()
        {
            QuestMap map = QuestMap.Open();
            try
            {
                MonsterController monster = Meet(map, new Vector3(0, 0, 16), Vector3.back);
                CameraMan camera = Camera.main.GetComponent<CameraMan>();
                Assert.True(map.StepUntil(() => map.Player.TargetController == monster, 3f));
                Assert.Same(monster, camera.FocusedMonster);
                Assert.True(map.hud.aim.gameObject.activeSelf);

                map.Player.OnTargeting(false);
                Engine.Step(2);
                Assert.Null(camera.FocusedMonster);
                Assert.Null(map.Player.TargetController);

                map.Player.OnTargeting(true);
                Assert.Same(monster, camera.FocusedMonster);
            }
            finally { map.Close(); }
        }

        [Fact]
        public void G10_FarMonsterIsNotFocused()
        {
            QuestMap map = QuestMap.Open();
            try
            {
                MonsterController monster = Meet(map, new Vector3(0, 0, 5), Vector3.back);
                Engine.RunFor(1.5f);
                Assert.Null(Camera.main.GetComponent<CameraMan>().FocusedMonster);
                Assert.Null(map.Player.TargetController);
            }
            finally { map.Close(); }
        }

        [Fact]
        public void G11_BackAttackGrabsTheMonsterFromBehind()
        {
            QuestMap map = QuestMap.Open();
            try
            {
                MonsterController monster = Meet(map, new Vector3(0, 0, 19), Vector3.forward);
                Animator animator = map.Player.GetComponentInChildren<Animator>();
                map.Player.SetCommand(Vector3.zero, Command.BackAttack1);
                Engine.Step(3);
                Assert.Same(monster, map.Player.BackAttackTo);
                Assert.Same(map.Player, monster.BackAttackBy);
                Assert.Equal(1, map.gm.Recorder.BackAttackCount);
                Assert.Equal(Animator.StringToHash("Base Layer.Back_Attack"), animator.GetCurrentAnimatorStateInfo(0).nameHash);

                // the motion ends (the controller goes back to idle): the grab is released
                animator.Play("Base Layer.Idle");
                Engine.Step(2);
                Assert.Null(monster.BackAttackBy);
                Assert.False(map.Player.IsBackAttacking);
            }
            finally { map.Close(); }
        }

        [Fact]
        public void G11_MonsterFacingThePlayerCannotBeGrabbed()
        {
            QuestMap map = QuestMap.Open();
            try
            {
                MonsterController monster = Meet(map, new Vector3(0, 0, 19), Vector3.back);
                map.Player.SetCommand(Vector3.zero, Command.BackAttack1);
                Engine.Step(3);
                Assert.Null(monster.BackAttackBy);
                Assert.Equal(0, map.gm.Recorder.BackAttackCount);
            }
            finally { map.Close(); }
        }
    }
}
