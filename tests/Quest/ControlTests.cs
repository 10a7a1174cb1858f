using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class ControlTests
    {
        [Fact]
        public void G9_SkillCommandPlaysSkillMotionWhoseEventHits()
        {
            using (QuestMap map = QuestMap.Open())
            {
                MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f));
                Animator animator = map.Player.GetComponentInChildren<Animator>();
                map.Player.SetCommand(Vector3.forward, Command.Skill1);
                Engine.Step(2);
                Assert.Equal(Animator.StringToHash("Base Layer.Skill1"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
                Assert.Equal(1, map.gm.Recorder.UseSkillCount);
                Engine.RunFor(1f);
                Assert.True(monster.HP.health < 300f);
            }
        }

        [Fact]
        public void G9_AttackCommandSetsTheMotionAndItsEventHits()
        {
            using (QuestMap map = QuestMap.Open())
            {
                MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f));
                Animator animator = map.Player.GetComponentInChildren<Animator>();
                map.Player.SetCommand(Vector3.zero, Command.Attack);
                Engine.Step(3);
                Assert.Equal((int)Command.Attack, animator.GetInteger("Command"));
                // the animator controller's transition on Command == Attack (the stand-in Animator has no state machine)
                animator.Play("Base Layer.Attack.Right_Hook");
                Engine.RunFor(1f);
                Assert.True(monster.HP.health < 300f);
            }
        }

        [Fact]
        public void G9_SkillWithoutStaminaIsRefused()
        {
            using (QuestMap map = QuestMap.Open())
            {
                map.Play();
                Animator animator = map.Player.GetComponentInChildren<Animator>();
                map.Player.Stamina.Resume(map.Player.Stamina.stamina);
                map.Player.SetCommand(Vector3.forward, Command.Skill1);
                Engine.Step(2);
                Assert.NotEqual(Animator.StringToHash("Base Layer.Skill1"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
                Assert.Equal(0, map.gm.Recorder.UseSkillCount);
            }
        }

        static VirtualItem PotionButton()
        {
            return new GameObject("PotionButton").AddComponent<VirtualItem>();
        }

        [Fact]
        public void G13_PotionButtonDrinksAndIsSent()
        {
            using (QuestMap map = QuestMap.Open())
            {
                map.server.answer = p => p.pid == (int)PACKET_ID.Req_UseConsumable ? new Res_UseConsumable { return_type = (int)TradeType.Gold, remain_count = 2 } : null;
                map.Play();
                map.Player.HP.health = 100f;
                PotionButton().Send();
                Engine.RunFor(1.5f);
                Assert.Equal(400f, map.Player.HP.health);
                Assert.True(map.StepUntil(() => map.gm.Recovery == 2));
                Assert.Equal((int)ItemType.Recovery, map.server.Find(PACKET_ID.Req_UseConsumable).GetPacket<Req_UseConsumable>().use_type);
                Assert.Contains(Util.LocalizedContentsString("USEPORTION"), map.Toasts());
            }
        }

        [Fact]
        public void G13_PotionRefusedByServerKillsThePlayer()
        {
            using (QuestMap map = QuestMap.Open())
            {
                map.server.answer = p => p.pid == (int)PACKET_ID.Req_UseConsumable ? new Res_UseConsumable { error_code = (int)SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT, return_type = (int)ItemType.Recovery } : null;
                map.Play();
                PotionButton().Send();
               
                Assert.True(map.StepUntil(() => !map.Player.HP.IsAlive));
            }
        }

        [Fact]
        public void G13_NoPotionLeftIsNotDrunk()
        {
            using (QuestMap map = QuestMap.Open())
            {
                map.Play();
                map.gm.Recovery = 0;
                map.Player.HP.health = 100f;
                PotionButton().Send();
                Engine.RunFor(1.5f);
                Assert.Equal(100f, map.Player.HP.health);
                Assert.Null(map.server.Find(PACKET_ID.Req_UseConsumable));
            }
        }
    }
}
