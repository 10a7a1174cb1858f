using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class DropTests
    {
        const int ChestUID = 2;

        // A treasure chest: a picker over an ItemSpawner whose drops come from Res_CreateQuest.item_data.
        static QuestMap ChestMap(ItemSpawner[] chest, params ItemData[] drops)
        {
            return QuestMap.Open(server_data: q =>
            {
                var box = new SpawnItemBoxData { uid = ChestUID, spawner_type = SpawnerType.Item };
                box.drop_items.AddRange(drops);
                q.item_data.Add(box);
            }, build: m =>
            {
                chest[0] = QuestMap.Picker<ItemSpawner>(new Vector3(10, 0, 0), ChestUID, null, "OnPicked");
                var box_go = new GameObject("Box");
                box_go.AddComponent<Animation>();
                box_go.SetActive(false);
                chest[0].box = box_go;
            });
        }

        [Fact]
        public void G18_ChestDropIsPickedUpAndSentWithSuccessQuest()
        {
            var chest = new ItemSpawner[1];
            using (QuestMap map = ChestMap(chest, new ItemData { item_index = 90000, item_count = 3 }))
            {
                map.Play();
                map.Walk(new Vector3(10, 0, 0));
                map.hud.OnTriggerHit();
                Assert.Equal(1, map.gm.Recorder.OpenTresureBoxCount);
                Assert.Empty(map.gm.Recorder.DropItems);

                DropItem drop = Object.FindObjectOfType<DropItem>();
                Assert.NotNull(drop);
                map.Walk(new Vector3(12, 0, 0));
                map.Walk(drop.transform.position);
                Assert.Equal(90000, Assert.Single(map.gm.Recorder.DropItems).item_index);
                Assert.Contains(map.Toasts(), t => t.Contains("3"));

                map.gm.KeyMotherEnd();
                Assert.True(map.StepUntil(() => map.server.Find(PACKET_ID.Req_SuccessQuest) != null));
                var sent = map.server.Find(PACKET_ID.Req_SuccessQuest).GetPacket<Req_SuccessQuest>();
                ItemData item = Assert.Single(sent.items_drop);
                Assert.Equal(90000, item.item_index);
                Assert.Equal(3, item.item_count);
            }
        }

        [Fact]
        public void G18_ChestWithoutDropsIsRemoved()
        {
            var chest = new ItemSpawner[1];
            using (QuestMap map = ChestMap(chest))
            {
                map.Play();
                Assert.Null(Object.FindObjectOfType<Picker>());
            }
        }
    }
}
