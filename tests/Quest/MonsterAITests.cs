using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class MonsterAITests
    {
        // The Deadman prefab's tree as its inspector would hold it: a composite over the chase task.
        static QuestMap ChaseMap()
        {
            return QuestMap.Open(build: m =>
            {
                var tree = Resources.Load<GameObject>("Monster/Deadman").GetComponent<global::BehaviorTree>();
                var root = new BM_Interrupt();
                root.children.Add(new BM_Chase { stopDistance = 2.5f });
                tree.RootTask = root;
            });
        }

        static float Flat(MoveController a, MoveController b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            d.y = 0;
            return d.magnitude;
        }

        [Fact]
        public void G14_TreeChasesThePlayerAfterStartCombat()
        {
            using (QuestMap map = ChaseMap())
            {
                map.Play();
                map.Walk(new Vector3(0, 0, 12));
                Assert.True(map.StepUntil(() => map.gm.Enemies.Count > 0, 5f));
                MonsterController monster = map.gm.Enemies[0];
                float start = Flat(monster, map.Player);
                Engine.RunFor(1f);
                Assert.Same(map.Player, monster.TargetController);
                Assert.True(Flat(monster, map.Player) < start - 1f);
                Assert.True(monster.HP.IsAlive);
            }
        }
    }
}
