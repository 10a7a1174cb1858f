using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    [Collection("Engine")]
    public class PickerTests
    {
        // A rune stone (the picker's breakable child) that BuffSpawner/CompanionSpawner kill once paid.
        static void Stone(Spawner spawner)
        {
            var stone = new GameObject("Stone");
            stone.transform.parent = spawner.transform;
            stone.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            stone.AddComponent<SphereCollider>();
            stone.AddComponent<HP>();
            stone.AddComponent<DummyAnimation>();
            stone.AddComponent<Decay>();
            stone.AddComponent<TargetUvMapper>();
            stone.AddComponent<PickerSpawnedController>();
        }

        static QuestMap BuffMap(int bone)
        {
            return QuestMap.Open(bone: bone, build: m => Stone(QuestMap.Picker<BuffSpawner>(new Vector3(-10, 0, 0), 3, "VisiblePickerBone", "OnPicked")));
        }

        [Fact]
        public void G7_RuneStoneBuffIsPaidInBoneAndSent()
        {
            using (QuestMap map = BuffMap(100))
            {
                map.Play();
                float attack = map.Player.Ability.AttackPower, defense = map.Player.Ability.DefensePower;
                map.Walk(new Vector3(-10, 0, 0));
                map.hud.OnTriggerHit();
                Assert.Equal(1, map.gm.Recorder.BuffCount);
                Assert.True(map.Player.Ability.AttackPower == attack + 15 || map.Player.Ability.DefensePower == defense + 15);
                Assert.True(map.StepUntil(() => map.server.Find(PACKET_ID.Req_UseConsumable) != null));
                var sent = map.server.Find(PACKET_ID.Req_UseConsumable).GetPacket<Req_UseConsumable>();
                Assert.Equal((int)ItemType.Buff, sent.use_type);
                Assert.Equal((int)TradeType.ETC_COST, sent.trade_type);
            }
        }

        [Fact]
        public void G7_BoneShortageIsRefused()
        {
            using (QuestMap map = BuffMap(5))
            {
                map.Play();
                float attack = map.Player.Ability.AttackPower;
                map.Walk(new Vector3(-10, 0, 0));
                map.hud.OnTriggerHit();
                Engine.Step(20);
                Assert.Contains(Util.LocalizedContentsString("SHORTAGEBONE"), map.Toasts());
                Assert.Equal(0, map.gm.Recorder.BuffCount);
                Assert.Equal(attack, (float)map.Player.Ability.AttackPower);
                Assert.Null(map.server.Find(PACKET_ID.Req_UseConsumable));
            }
        }

        [Fact]
        public void G6_TombstoneWithoutCompanionShowsNoFriends()
        {
            using (QuestMap map = QuestMap.Open(build: m => Stone(QuestMap.Picker<CompanionSpawner>(new Vector3(-10, 0, 0), 4, "VisiblePickerBone", "OnPicked"))))
            {
                map.Play();
                map.Walk(new Vector3(-10, 0, 0));
                map.hud.OnTriggerHit();
                Engine.Step(20);
                Assert.Contains(Util.LocalizedContentsString("NOFRIENDS"), map.Toasts());
                Assert.Empty(map.gm.Recorder.SummonComapnions);
                Assert.Null(map.server.Find(PACKET_ID.Req_UseConsumable));
            }
        }
    
        static CharacterData Friend(long sn)
        {
            var friend = new CharacterData { character_sn = sn, character_name = "friend", character_exp = 0 };
            foreach (int index in new[] { 30000, 55000, 60000, 65000, 70000, 75000 })
                friend.wear_item.Add(new WearItemData { item_index = index });
            return friend;
        }

        [Fact]
        public void G6_TombstoneSummonsTheFriendForBone()
        {
            using (QuestMap map = QuestMap.Open(server_data: q => q.comrade_data.Add(new SpawnComradeData { uid = 4, spawner_type = SpawnerType.Companion, comrade_data = Friend(77) }),
                build: m => Stone(QuestMap.Picker<CompanionSpawner>(new Vector3(-10, 0, 0), 4, "VisiblePickerBone", "OnPicked"))))
            {
                map.Play();
                map.Walk(new Vector3(-10, 0, 0));
                map.hud.OnTriggerHit();
                ComradeController friend = (ComradeController)map.gm.Players.Find(p => p is ComradeController);
                Assert.NotNull(friend);
                Assert.True(friend.IsFriend);
                Assert.Equal("friend", friend.Comrade_Name);
                Assert.Contains(77L, map.gm.Recorder.SummonComapnions);
                Assert.True(map.StepUntil(() => map.server.Find(PACKET_ID.Req_UseConsumable) != null));
                Assert.Equal((int)ItemType.Summon, map.server.Find(PACKET_ID.Req_UseConsumable).GetPacket<Req_UseConsumable>().use_type);
            }
        }
    }
}
