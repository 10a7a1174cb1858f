/*
 * Places a pit, a 4 by 2 by 4 box collider with a DeathController at (-20,0,0), and checks that
 * the player stopping at x = -5 lives while walking into the pit kills him.
 */
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class HazardTests
    {
        [Fact]
        public void G17_PitKillsThePlayerWhoFallsIn()
        {
            QuestMap map = QuestMap.Open(build: m =>
            {
                var pit = new GameObject("Pit");
                pit.transform.position = new Vector3(-20, 0, 0);
                pit.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
                pit.AddComponent<DeathController>();
            });
            map.Play();
            // x = -5 is outside the pit, whose box reaches only to x = -18.
            map.Walk(new Vector3(-5, 0, 0));
            Assert.True(map.Player.HP.IsAlive);
            map.Walk(new Vector3(-20, 0, 0));
            Assert.False(map.Player.HP.IsAlive);
            Assert.True(map.StepUntil(() => map.gm.Recorder.DeathCount == 1, 3f));   // counted once the body has decayed
        }
    }
}
