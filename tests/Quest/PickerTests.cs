/*
 * Picker tests on a quest map. A trigger of radius 2 at (-10,0,0) holds a BuffSpawner or
 * CompanionSpawner with a stone child, and the player walks into it and presses "picker". Each
 * test builds the picker through a QuestMap build callback, which runs before the scene's own
 * objects wake. It then plays the quest and checks the recorder, the player's ability, the toasts
 * and the character's bone in the server's store. Bone spent is compared with the BuyPrice of item
 * 96000 for the buff or 96001 for the companion.
 */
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
            // The stone is made a child of the spawner and gets mesh, collider, HP, animation,
            // decay and UV mapper components besides its controller, so the spawner has a
            // breakable object to act on.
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

        /// <summary>
        /// Looks the item up in the item table on each call; the tests expect the bone to drop by
        /// exactly this price.
        /// </summary>
        static int Price(int item) { return SystemDataMgr.Instance.ItemMgr.Find(item).BuyPrice; }

        static QuestMap BuffMap(int bone)
        {
            // Uses uid 20, binds VisiblePickerBone on entering and OnPicked on the hit, and gives
            // the character the bone passed in.
            return QuestMap.Open(bone: bone, build: m => Stone(QuestMap.Picker<BuffSpawner>(new Vector3(-10, 0, 0), 20, "VisiblePickerBone", "OnPicked")));
        }

        // The tombstone of the server's first companion (uid 1).
        static void Tombstone(GameObject mother)
        {
            Stone(QuestMap.Picker<CompanionSpawner>(new Vector3(-10, 0, 0), 1, "VisiblePickerBone", "OnPicked"));
        }

        [Fact]
        public void G7_RuneStoneBuffIsPaidInBoneAndSent()
        {
            QuestMap map = BuffMap(100);
            map.Play();
            float attack = map.Player.Ability.AttackPower, defense = map.Player.Ability.DefensePower;
            map.Walk(new Vector3(-10, 0, 0));
            // Entering the picker runs VisiblePickerBone, which puts the bone price control on
            // screen before anything is paid.
            Assert.Contains("picker_bone", map.Show());
            map.Press("picker");
            Assert.Equal(1, map.gm.Recorder.BuffCount);
            // The buff raises either attack or defense by 15, so the test accepts either one.
            Assert.True(map.Player.Ability.AttackPower == attack + 15 || map.Player.Ability.DefensePower == defense + 15);
            Assert.Equal(100 - Price(96000), map.Stored().bone);
        }

        [Fact]
        public void G7_BoneShortageIsRefused()
        {
            // Relies on 5 bone being below Price(96000), so the purchase is refused before
            // anything is spent.
            QuestMap map = BuffMap(5);
            map.Play();
            float attack = map.Player.Ability.AttackPower;
            map.Walk(new Vector3(-10, 0, 0));
            map.Press("picker");
            Assert.Contains(Util.LocalizedContentsString("SHORTAGEBONE"), map.Toasts());
            Assert.Equal(0, map.gm.Recorder.BuffCount);
            Assert.Equal(attack, (float)map.Player.Ability.AttackPower);
            Assert.Equal(5, map.Stored().bone);
        }

        [Fact]
        public void G6_TombstoneWithoutCompanionShowsNoFriends()
        {
            QuestMap map = QuestMap.Open(build: Tombstone);
            map.Play();
            map.Walk(new Vector3(-10, 0, 0));
            map.Press("picker");
            Assert.Contains(Util.LocalizedContentsString("NOFRIENDS"), map.Toasts());
            // With no companion nothing is summoned, and the bone stays at the default 100.
            Assert.Empty(map.gm.Recorder.SummonComapnions);
            Assert.Equal(100, map.Stored().bone);
        }

        [Fact]
        public void G6_TombstoneSummonsTheFriendForBone()
        {
            var map = new QuestMap();
            GameServer.Character friend = map.Other();
            // The friend is made before Start, since Other boots its own device; setup then adds
            // it to this character's friends in the server's store before this character logs in.
            map.Start(setup: (s, c) => c.friends.Add(friend.character_sn), build: Tombstone);
            map.Play();
            map.Walk(new Vector3(-10, 0, 0));
            map.Press("picker");
            // The summoned friend joins gm.Players as a ComradeController, found by its type.
            ComradeController comrade = (ComradeController)map.gm.Players.Find(p => p is ComradeController);
            Assert.NotNull(comrade);
            Assert.True(comrade.IsFriend);
            Assert.Equal(friend.name, comrade.Comrade_Name);
            Assert.Contains(friend.character_sn, map.gm.Recorder.SummonComapnions);
            Assert.Equal(100 - Price(96001), map.Stored().bone);
        }
    }
}
