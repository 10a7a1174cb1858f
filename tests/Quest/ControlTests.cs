using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class ControlTests
    {
        [Fact]
        public void G9_SkillButtonPlaysTheSkillMotionWhoseEventHits_ThenCoolsDown()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f));
            map.Press("Skill");
            Assert.Equal(Animator.StringToHash("Base Layer.Skill1"), map.Player.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).nameHash);
            Assert.Equal(1, map.gm.Recorder.UseSkillCount);
            Assert.True(monster.HP.health < 300f);
            Assert.Contains("cooltime", map.Show());
            map.EndMotion();
            Assert.Contains("no control Skill to press", map.Press("Skill"));
            Assert.Equal(1, map.gm.Recorder.UseSkillCount);
        }

        [Fact]
        public void G9_SkillWithoutStaminaIsRefused()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            map.Player.Stamina.Resume(map.Player.Stamina.stamina);
            map.Press("Skill");
            Assert.NotEqual(Animator.StringToHash("Base Layer.Skill1"), map.Player.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).nameHash);
            Assert.Equal(0, map.gm.Recorder.UseSkillCount);
        }

        [Fact]
        public void G13_PotionButtonDrinksAndIsSent()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            map.Player.HP.health = 100f;
            map.Press("Potion");
            Assert.Equal(400f, map.Player.HP.health);
            Assert.Equal(2, map.Stored().play.recovery);
            Assert.Equal(2, map.gm.Recovery);
            Assert.Contains("count: 2", map.Show());
            Assert.Contains(Util.LocalizedContentsString("USEPORTION"), map.Toasts());
        }

        [Fact]
        public void G13_NoPotionLeftIsNotDrunk()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            for (int i = 0; i < 3; i++)
            {
                map.Press("Potion");
                map.EndMotion();
            }
            Assert.Equal(0, map.Stored().play.recovery);
            map.Player.HP.health = 100f;
            map.Press("Potion");
            Assert.Equal(100f, map.Player.HP.health);
            Assert.Contains("count: 0", map.Show());
        }

        // The server holds no potion the client believes it has: it refuses, and the client takes the drink back.
        [Fact]
        public void G13_PotionRefusedByTheServerKillsThePlayer()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            map.Stored().play.recovery = 0;
            map.Press("Potion");
            Assert.True(map.StepUntil(() => !map.Player.HP.IsAlive));
        }
    }
}
