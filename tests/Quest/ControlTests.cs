/*
 * Drives a quest map's HUD controls and checks the motions they start and their effects: the stick
 * moves and stops the player, Guard holds while the stick moves, Attack and Evade play their
 * motions, and the Skill and Potion buttons act, are counted and sent, then cool down. map.Motions
 * returns the Animator states entered during the given commands, so each expected array reads as
 * the motion followed by the state it returns to. The potion tests also check the count kept on
 * the server, and what happens when it runs out on the client or only on the server.
 */
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class ControlTests
    {
        // The HUD stick moves the player (up the screen: away from the camera) and lets go; Guard, pressed while the stick
        // moves the player, holds until the stick is released.
        [Fact]
        public void G9_StickMovesThePlayerAndLetsGo_GuardHoldsUntilTheStickIsReleased()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            Vector3 start = map.Player.transform.position;
            // Stick 0,100 points straight up the screen and moves the player along +z, more than 3
            // units.
            Assert.Equal(new[] { "Base Layer.Run" }, map.Motions("type Stick 0,100"));
            Assert.True(map.Player.transform.position.z > start.z + 3f);
            Assert.Equal(new[] { "Base Layer.Idle" }, map.Motions("type Stick 0,0"));
            Vector3 stopped = map.Player.transform.position;
            map.Do("wait 1");
            // After release the player holds still for a full second.
            Assert.Equal(stopped, map.Player.transform.position);

            // Guard pressed while running turns Run into GuardRun.
            Assert.Equal(new[] { "Base Layer.Run", "Base Layer.GuardRun" }, map.Motions("type Stick 100,0", "press Guard"));
            Assert.True(map.Player.CharacterAnimation.IsGuarding());
            map.Do("type Stick 0,0");
            // Releasing the stick also ends the guard.
            Assert.False(map.Player.CharacterAnimation.IsGuarding());
        }

        [Fact]
        public void G9_AttackTwicePlaysTheComboTwice_EvadeStepsAndReturns()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f));
            float health = monster.HP.health;
            // Each round must hit again, so health is re-read after every press.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(new[] { "Attack.Right_Hook", "Base Layer.Idle" }, map.Motions("press Attack"));
                Assert.True(monster.HP.health < health);
                health = monster.HP.health;
            }
            Assert.Equal(new[] { "Evade.BackStep", "Base Layer.Idle" }, map.Motions("press Evade"));
        }

        [Fact]
        public void G9_SkillButtonPlaysTheSkillMotionWhoseEventHits_ThenCoolsDown()
        {
            QuestMap map = QuestMap.Open();
            MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f));
            Assert.Equal(new[] { "Base Layer.Skill1", "Base Layer.Idle" }, map.Motions("press Skill"));
            Assert.Equal(1, map.gm.Recorder.UseSkillCount);
            // The skill motion's event is what lands the hit, so health falls below 300.
            Assert.True(monster.HP.health < 300f);
            Assert.Contains("cooltime", map.Show());
            // While cooling down, the Skill control is gone from the HUD.
            Assert.Contains("no control Skill to press", map.Press("Skill"));
            // Thirty seconds outlast the cooldown, after which the skill is used and counted
            // again.
            map.Do("wait 30");
            Assert.Equal(new[] { "Base Layer.Skill1", "Base Layer.Idle" }, map.Motions("press Skill"));
            Assert.Equal(2, map.gm.Recorder.UseSkillCount);
        }

        [Fact]
        public void G9_SkillWithoutStaminaIsRefused()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            // Stamina.Resume is given the whole current stamina, after which Skill plays no motion
            // and is not counted.
            map.Player.Stamina.Resume(map.Player.Stamina.stamina);
            Assert.Empty(map.Motions("press Skill"));
            Assert.Equal(0, map.gm.Recorder.UseSkillCount);
        }

        [Fact]
        public void G13_PotionButtonDrinksAndIsSent_ThenCoolsDown()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            // Health is lowered first so the heal shows: 100 becomes 400, a heal of 300 per
            // potion.
            map.Player.HP.health = 100f;
            Assert.Equal(new[] { "Base Layer.UsePortion", "Base Layer.Idle" }, map.Motions("press Potion"));
            Assert.Equal(400f, map.Player.HP.health);
            // The drink is sent: the server count falls from 3 to 2 and the client's count
            // matches.
            Assert.Equal(2, map.Stored().play.recovery);
            Assert.Equal(2, map.gm.Recovery);
            Assert.Contains("count: 2", map.Show());
            Assert.Contains(Util.LocalizedContentsString("USEPORTION"), map.Toasts());
            // Drinking does not count as a skill use.
            Assert.Equal(0, map.gm.Recorder.UseSkillCount);
            Assert.Contains("no control Potion to press", map.Press("Potion"));
            // After the cooldown a second potion heals another 300, from 400 to 700, and the
            // server count falls to 1.
            map.Do("wait 30", "press Potion");
            Assert.Equal(700f, map.Player.HP.health);
            Assert.Equal(1, map.Stored().play.recovery);
        }

        [Fact]
        public void G13_NoPotionLeftIsNotDrunk()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            // Three drinks, each waiting out the cooldown, use all three potions.
            for (int i = 0; i < 3; i++)
                map.Do("press Potion", "wait 30");
            Assert.Equal(0, map.Stored().play.recovery);
            map.Player.HP.health = 100f;
            Assert.Empty(map.Motions("press Potion"));
            // With none left, pressing Potion plays nothing and health stays at 100.
            Assert.Equal(100f, map.Player.HP.health);
            Assert.Contains("count: 0", map.Show());
        }

        // The server holds no potion the client believes it has: it refuses, and the client takes the drink back.
        [Fact]
        public void G13_PotionRefusedByTheServerKillsThePlayer()
        {
            QuestMap map = QuestMap.Open();
            map.Play();
            // Only the server's count is zeroed, so the client still believes it holds potions and
            // presses.
            map.Stored().play.recovery = 0;
            map.Press("Potion");
            // The refused drink ends with the player dead, so the test steps until he is.
            Assert.True(map.StepUntil(() => !map.Player.HP.IsAlive));
        }
    }
}
