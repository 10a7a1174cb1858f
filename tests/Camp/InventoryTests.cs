/*
 * Each test gives its character a set of items, opens the Barracks inventory through Do and works
 * its tabs, item buttons and popups. It then checks both the shown text and the server-side
 * inventory, which it reads with Item. Item indices fix the meaning of each step: 30000 is the
 * starter Novice Gauntlet and 30001 is its +1 grade, and indices 92000 and up are shards.
 * Currencies show in the header: gold is the character's gold and gem is the user's cash.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Camp
{
    // I1-I9: the inventory (Barracks section).
    [Collection("Engine")]
    public class InventoryTests : CampSession
    {
        /// <summary>
        /// Reads the server's copy of the inventory and returns the nth stack whose item_index
        /// matches, counting in the order the inventory's Values enumerates them. ElementAt throws
        /// when there are fewer matches, so a test fails there if the item is missing.
        /// </summary>
        static BMNet.InventoryData Item(string device, int index, int nth = 0)
        {
            return Server(s => Char(device).inven.Values.Where(i => i.item_index == index).ElementAt(nth));
        }

        [Fact]
        public void I1_OpenTheInventory_ListsTheEquippedWeapon()
        {
            Camp("i1-device-0001", (st, ch) => st.AddItem(ch, 91001, 5));
            string shown = Do("press inventory_btn", "show");
            Shows(shown, "title: Inventory", "Name: Novice Gauntlet", "Equip");
            Assert.Contains("Name: Novice Armour", Do("press Armors", "press Upper", "show"));
            // A trip to manufacture and back must return to the same Expendables/ArmorUpgrade tab,
            // which still lists the five added stones.
            Shows(Do("press Expendables", "press ArmorUpgrade", "press to_manufacture", "press to_inventory", "show"), "Name: Armour Upgrade Stone", "Count: x5");
        }

        [Fact]
        public void I2_InspectAnItem_ShowsItsInformationAndButtons()
        {
            Camp("i2-device-0001");
            string shown = Do("press inventory_btn", "press Item", "show");
            Assert.Contains("item_name: Novice Gauntlet", shown);
            Assert.Contains("AttackValue: 20", shown);
            Barracks barracks = Object.FindObjectOfType<Barracks>();
            // The equipped starter gauntlet can be re-equipped and upgraded but not sold.
            Assert.True(barracks.equip_button.IsEnabled);
            Assert.True(barracks.upgrade_button.IsEnabled);
            Assert.False(barracks.sell_button.IsEnabled);
            Assert.Contains("Icon: [Icon_NoviceHead]", Do("press Preview", "show"));
            Assert.Contains("item_name: Novice Helm", Do("press Head", "show"));
            Assert.Contains("Sprite: [AddMaxHP]", Do("press Skills", "show"));
        }

        [Fact]
        public void I3_Equip_EquipsTheSelectedItem()
        {
            Camp("i3-device-0001", (st, ch) => st.AddItem(ch, 30000, 1));
            // Item 1 selects the second Novice Gauntlet, the one just added, and not the starter
            // one.
            Do("press inventory_btn", "press Item 1", "press equip_button");
            // Equipping moves the EQUIP state to the second gauntlet (nth 1) and puts the starter
            // one (nth 0) back to IDLE, so only one gauntlet is equipped.
            Assert.Equal(BMNet.InventoryData.ITEM_STATE.EQUIP, Item("i3-device-0001", 30000, 1).item_state);
            Assert.Equal(BMNet.InventoryData.ITEM_STATE.IDLE, Item("i3-device-0001", 30000, 0).item_state);
        }

        [Fact]
        public void I4_Sell_NothingSelectedOpensNothingThenSellsThree()
        {
            Camp("i4-device-0001", (st, ch) => st.AddItem(ch, 90000, 5));
            // Selling with no item selected opens no sell panel.
            Assert.DoesNotContain("sell_panel", Do("press inventory_btn", "press sell_button", "show"));
            // The count starts at 1, so two presses of up give 3 of the 5 stacked.
            string shown = Do("type strip 3", "press Item", "press sell_button", "press up", "press up", "show");
            Assert.Contains("count: 3 / 5", shown);
            // Three items sell for 30 gold, so gold goes from 1,000 to 1,030 and the stack from 5
            // to 2.
            Assert.Contains("price: [sprite \"Icon_Gold\"] 30", shown);
            Assert.Contains("gold: 1,030", Do("press Sell", "show"));
            Assert.Equal(2, Item("i4-device-0001", 90000).item_count);
        }

        [Fact]
        public void I5_UpgradeWithStones_RaisesTheGrade()
        {
            Camp("i5-device-0001", (st, ch) => st.AddItem(ch, 91000, 10));
            Do("press inventory_btn", "press Item", "press upgrade_button");
            Assert.Contains("Choose upgrade stones first.", Do("press Upgrade", "show"));
            // Auto picks stones for an upgrade price of 1,000 gold, which is the whole starting
            // gold, so the header then shows gold 0.
            Assert.Contains("price: [sprite \"Icon_Gold\"] 1,000", Do("press Auto", "show"));
            string shown = Do("press Upgrade", "show");
            Assert.Contains("item_name: Novice Gauntlet +1", shown);
            Assert.Contains("CriticalValue: 7%", shown);
            Assert.Contains("gold: 0", shown);
            // An upgrade replaces the item's index: 30000 becomes 30001, so Item finds it only
            // under the new index.
            Assert.Equal(30001, Item("i5-device-0001", 30001).item_index);
            Assert.DoesNotContain("upgrade_reward", Do("press Close", "show"));
        }

        [Fact]
        public void I5_StonesTakenBackBelowTheNextGrade_UpgradeShowsNoReward()
        {
            Camp("i5-device-0003", (st, ch) => st.AddItem(ch, 91000, 10));
            // Minus takes back one auto-picked stone, which leaves too few for the next grade; the
            // upgrade then gives no reward and the item stays at 30000.
            Do("press inventory_btn", "press Item", "press upgrade_button", "press Auto", "press Minus");
            Assert.DoesNotContain("upgrade_reward", Do("press Upgrade", "show"));
            Assert.Equal(30000, Item("i5-device-0003", 30000).item_index);
        }

        [Fact]
        public void I5_NotEnoughGold_AutoSelectStopsWithAToast()
        {
            Camp("i5-device-0002", (st, ch) => { ch.gold = 300; st.AddItem(ch, 91000, 10); });
            string shown = Do("press inventory_btn", "press Item", "press upgrade_button", "press Auto", "show");
            Assert.Contains("Not enough gold.", shown);
            // With 300 gold, Auto stops after 3 of the 10 stones and shows the gold toast instead
            // of picking all of them.
            Assert.Contains("Count: 3 / 10", shown);
        }

        [Fact]
        public void I6_SocketAShardFromTheShardBox_FillsTheFirstSlot()
        {
            Camp("i6-device-0001");
            // The shard's display name is taken from the box reward's "Name: Shard of" line, so
            // the socket view can be matched against it later.
            string name = Do("press boxshop_btn", "press PremiumItem 2", "show").Split("\n").First(l => l.Contains("Name: Shard of")).Split("Name: ")[1].Trim();
            // Indices 92000 to 92999 are shards (92001 / 1000 is 92); Single requires the box to
            // have added exactly one.
            int shard = Server(s => Char("i6-device-0001").inven.Values.Single(i => i.item_index / 1000 == 92).item_index);
            Do("press Close", "press Back", "press inventory_btn", "press Item", "press enchant_button");
            // The shard's offset from 92000 picks its tab: 92000 is Offensive, 92001 Defensive and
            // 92002 Assisted. Any higher index throws here.
            Assert.Contains("ShardName: " + name, Do("press " + new[] { "Offensive", "Defensive", "Assisted" }[shard - 92000], "press View", "press Socket", "show"));
            Assert.Equal(shard, Item("i6-device-0001", 30000).item_socket1);
        }

        [Fact]
        public void I6_Accessory_HasNoEnchantButton()
        {
            Camp("i6-device-0002", (st, ch) => st.AddItem(ch, 80000, 1));
            // Accessory 80000 is on strip tab 2; its detail view has no enchant button at all.
            Assert.Contains("no control enchant_button to press", Do("press inventory_btn", "type strip 2", "press Item", "press enchant_button"));
        }

        [Fact]
        public void I7_RemoveAShard_DestroysIt()
        {
            // Setup puts shard 92000 straight into the first socket of the starter gauntlet, with
            // no socketing through the UI.
            Camp("i7-device-0001", (st, ch) => ch.inven.Values.First(i => i.item_index == 30000).item_socket1 = 92000);
            Do("press inventory_btn", "press Item", "press enchant_button");
            Assert.Contains("ShardName: Empty", Do("press Remove", "show"));
            // Socket value 0 means empty, and Remove destroys the shard instead of returning it to
            // the inventory.
            Assert.Equal(0, Item("i7-device-0001", 30000).item_socket1);
            Server(s => Assert.DoesNotContain(Char("i7-device-0001").inven.Values, i => i.item_index == 92000));
        }

        [Fact]
        public void I8_KeepAShard_PaysAGemAndReturnsIt()
        {
            // The user's cash is the gem count in the header, so 50 cash shows as gem 50.
            Camp("i8-device-0001", (st, ch) => { st.users[ch.user_sn].cash = 50; ch.inven.Values.First(i => i.item_index == 30000).item_socket1 = 92000; });
            Do("press inventory_btn", "press Item", "press enchant_button");
            Assert.Contains("Price: [sprite \"Icon_Gem\"] 1", Do("press Preserve", "show"));
            string shown = Do("press OK", "show");
            Assert.Contains("ShardName: Empty", shown);
            Assert.Contains("gem: 49", shown);
            // Keeping the shard costs 1 gem (50 to 49) and puts the shard back into the inventory
            // as a stack of one.
            Assert.Equal(1, Item("i8-device-0001", 92000).item_count);
        }

        [Fact]
        public void I8_NotEnoughGems_ShowsAPopupAndKeepsTheShard()
        {
            Camp("i8-device-0002", (st, ch) => { st.users[ch.user_sn].cash = 0; ch.inven.Values.First(i => i.item_index == 30000).item_socket1 = 92000; });
            Do("press inventory_btn", "press Item", "press enchant_button");
            Assert.Contains("Not enough gems.", Do("press Preserve", "show"));
            // With 0 gems the popup appears and the shard stays in the socket.
            Assert.Equal(92000, Item("i8-device-0002", 30000).item_socket1);
        }

        [Fact]
        public void I9_GoToManufacture_OpensThatTypesRecipes()
        {
            // Material 93000 stands in the Recovery list here, so to_manufacture from it must open
            // the Recovery recipes and not the weapon recipes.
            Camp("i9-device-0001", (st, ch) => { ch.exp = 1000; st.AddItem(ch, 93000, 2); });
            string shown = Do("press inventory_btn", "press to_manufacture", "show");
            Assert.Contains("title: Manufacture", shown);
            Assert.Contains("Name: Novice Gauntlet +1", shown);
            shown = Do("press Back", "press inventory_btn", "press Expendables", "press Recovery", "press Item", "press to_manufacture", "show");
            Assert.Contains("Name: Recovery Potion", shown);
            Assert.DoesNotContain("Name: Novice Gauntlet +1", shown);
        }
    }
}
