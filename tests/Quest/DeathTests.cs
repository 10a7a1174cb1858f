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
            QuestMap map = QuestMap.Open(build: mother => mother.GetComponent<Mother>().is_key = true);
            try
            {
                map.Play();
                map.Walk(new Vector3(0, 0, 18.5f));
                Assert.True(map.StepUntil(() => map.gm.Enemies.Count > 0, 5f));
                MonsterController monster = map.gm.Enemies[0];
                monster.GetComponent<global::BehaviorTree>().DisableBehavior();
                monster.GetComponent<NavMeshAgent>().Stop();
                monster.transform.position = new Vector3(0, 0, 20);
                map.Player.transform.position = new Vector3(0, 0, 18.5f);
                map.Player.transform.rotation = Quaternion.LookRotation(Vector3.forward);
                monster.HP.health = 1f;

                map.Player.SetCommand(Vector3.forward, Command.Skill1);
                Assert.True(map.StepUntil(() => !monster.HP.IsAlive, 5f));
                Assert.Equal(1, map.gm.Recorder.KillMonsters[10001]);
                Assert.True(map.StepUntil(() => map.server.Find(PACKET_ID.Req_SuccessQuest) != null, 15f));
                Assert.Empty(map.gm.Enemies);
            }
            finally { map.Close(); }
        }
    }
}
