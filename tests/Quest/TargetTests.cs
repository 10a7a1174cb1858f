/*
 * Plays quest-map scenarios for target focus and back attacks. A monster is met at a chosen
 * position and facing, the map is stepped, and then the player's target, the camera's focused
 * monster, the aim HUD and the recorder's back-attack count are checked.
 */
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class TargetTests
    {
        [Fact]
        public void G10_CameraFocusesTheNearMonsterAndUnlocks()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 16), Vector3.back);
            CameraMan camera = Camera.main.GetComponent<CameraMan>();
            // Waits up to 3 seconds of stepping for the player to target the monster.
            Assert.True(map.StepUntil(() => map.Player.TargetController == monster, 3f));
            Assert.Same(monster, camera.FocusedMonster);
            Assert.True(map.hud.aim.gameObject.activeSelf);

            // Turning targeting off clears both the focus and the target after two steps; turning
            // it back on focuses the same monster without a step.
            map.Player.OnTargeting(false);
            Engine.Step(2);
            Assert.Null(camera.FocusedMonster);
            Assert.Null(map.Player.TargetController);

            map.Player.OnTargeting(true);
            Assert.Same(monster, camera.FocusedMonster);
        }

        // The group spawns its monster waiting (not in combat): the pool's monster keeps its detect distance.
        [Fact]
        public void G10_WaitingMonsterIsFocused()
        {
            // The build callback changes the first in-distance reaction of the group's Mother to
            // OnWait. MonsterController.IsTargetable refuses a monster whose DetectDistance is 0,
            // so only a kept range lets it be focused.
            QuestMap map = QuestMap.Open(build: g => g.GetComponent<Mother>().InAttackDistance[0].method = "OnWait");
            MonsterController monster = map.Meet(new Vector3(0, 0, 16), Vector3.back);
            Assert.True(map.StepUntil(() => map.Player.TargetController == monster, 3f));
        }

        [Fact]
        public void G10_FarMonsterIsNotFocused()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 5), Vector3.back);
            // After 1.5 seconds, a monster at z 5 facing back is neither focused nor targeted.
            Engine.RunFor(1.5f);
            Assert.Null(Camera.main.GetComponent<CameraMan>().FocusedMonster);
            Assert.Null(map.Player.TargetController);
        }

        [Fact]
        public void G11_BackAttackGrabsTheMonsterFromBehind()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 19), Vector3.forward);
            bool held = false;
            // On every player state change, checks whether the player is holding the monster; |=
            // keeps the result true once it has been seen.
            map.Player.GetComponentInChildren<MecanimEvents>().OnStateChanged += p => held |= monster.BackAttackBy == map.Player;
            map.Press("BackAttack");
            Assert.True(held);
            Assert.Equal(1, map.gm.Recorder.BackAttackCount);

            // the motion has ended: the grab is released
            Assert.Null(monster.BackAttackBy);
            Assert.False(map.Player.IsBackAttacking);
        }

        [Fact]
        public void G11_MonsterFacingThePlayerCannotBeGrabbed()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 19), Vector3.back);
            // Facing Vector3.back instead of forward, the monster is not grabbed and no back
            // attack is counted.
            map.Press("BackAttack");
            Assert.Null(monster.BackAttackBy);
            Assert.Equal(0, map.gm.Recorder.BackAttackCount);
        }
    }
}
