using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class DropTests
    {
        // A treasure chest: a picker over an ItemSpawner; the server keeps the drops of the quest map's chest 2.
        static QuestMap ChestMap(int uid)
        {
            return QuestMap.Open(setup: (s, c) =>
            {
                var map = new Res_CreateQuest();
                // Only uid 2 has server drops, so ChestMap(9) gives a chest that the game removes.
                var box = new SpawnItemBoxData { uid = 2, spawner_type = SpawnerType.Item };
                box.drop_items.Add(new ItemData { item_index = 90000, item_count = 3 });
                map.item_data.Add(box);
                s.maps[20001] = map;
            }, build: m =>
            {
                ItemSpawner chest = QuestMap.Picker<ItemSpawner>(new Vector3(10, 0, 0), uid, null, "OnPicked");
                var box_go = new GameObject("Box");
                box_go.AddComponent<Animation>();
                // The box starts hidden.
                box_go.SetActive(false);
                chest.box = box_go;
            });
        }

        [Fact]
        public void G18_ChestDropIsPickedUpAndSentWithSuccessQuest()
        {
            QuestMap map = ChestMap(2);
            map.Play();
            map.Walk(new Vector3(10, 0, 0));
            map.Press("picker");
            Assert.Equal(1, map.gm.Recorder.OpenTresureBoxCount);
            // the drop falls at the player's feet and is picked up
            Assert.Equal(90000, Assert.Single(map.gm.Recorder.DropItems).item_index);
            Assert.Contains(map.Toasts(), t => t.Contains("3"));
            // the pause menu lists it once, however often Escape is pressed
            map.Do("key Escape", "key Escape");
            Assert.Single(map.hud.drop_items.Controls);
            map.Press("Resume");

            // Ending the key group sends the picked-up drops along with the successful quest.
            map.gm.KeyMotherEnd();
            Assert.True(map.StepUntil(() => map.Stored().play == null, 15f));
            Assert.Contains(map.Stored().inven.Values, i => i.item_index == 90000 && i.item_count == 3);
        }

        [Fact]
        public void G18_ChestWithoutDropsIsRemoved()
        {
            QuestMap map = ChestMap(9);
            map.Play();
            Assert.Null(Object.FindObjectOfType<Picker>());
        }
    }
}
