using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class DeathTests
    {
        [Fact]
        public void G16_G4_KillingTheKeyGroupRecordsTheKillAndEndsTheQuest()
        {
            using (QuestMap map = QuestMap.Open(build: mother => mother.GetComponent<Mother>().is_key = true))
            {
                MonsterController monster = map.Meet(new Vector3(0, 0, 18.5f));
                monster.HP.health = 1f;

                map.Player.SetCommand(Vector3.forward, Command.Skill1);
                Assert.True(map.StepUntil(() => !monster.HP.IsAlive, 5f));
                Assert.Equal(1, map.gm.Recorder.KillMonsters[10001]);
                Assert.True(map.StepUntil(() => map.server.Find(PACKET_ID.Req_SuccessQuest) != null, 15f));
                Assert.Empty(map.gm.Enemies);
            }
        }
    }
}
