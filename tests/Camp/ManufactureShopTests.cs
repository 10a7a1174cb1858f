/*
 * Tests M1–M5 open the manufacture section with enough exp, which the level-5 test shows it needs,
 * and then make, preview or buy materials. Tests S1–S3 buy from the box and gem shops, including
 * an in-app purchase that the server refuses. Each test checks the shown text and the server
 * inventory, which Count totals for one item index. Costs follow from the starting values: 1,000
 * gold, 100 bones and 0 gems unless setup sets cash. Each test gets its own device.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Camp
{
    // M1-M5: manufacture; S1-S3: the shop.
    [Collection("Engine")]
    public class ManufactureShopTests : CampSession
    {
        /// <summary>
        /// Adds up item_count over every stack with this index in the server's copy of the
        /// inventory; it gives 0 when the character has none.
        /// </summary>
        static int Count(string device, int index)
        {
            return Server(s => Char(device).inven.Values.Where(i => i.item_index == index).Sum(i => i.item_count));
        }

        [Fact]
        public void M1_OpenManufacture_ListsTheRecipesOfTheWeaponType()
        {
            Camp("m1-device-0001", (st, ch) => ch.exp = 1000);
            string shown = Do("press manufacture_btn", "show");
            Shows(shown, "title: Manufacture", "Name: Novice Gauntlet +1", "price: 500");
        }

        [Fact]
        public void M1_BelowLevel5_ShowsANeedLevelToast()
        {
            Camp("m1-device-0002");
            string shown = Do("press manufacture_btn", "show");
            Assert.Contains("Requires level 5", shown);
            Assert.False(Object.FindObjectOfType<Manufacture>().panel.IsVisible);
        }

        [Fact]
        public void M2_InspectALockedRecipe_ShowsTheLockAndDisablesMaking()
        {
            // Owning a Leather Armour (55001) leaves its recipe locked, so the make button is
            // disabled.
            Camp("m2-device-0001", (st, ch) => { ch.exp = 1000; st.AddItem(ch, 55001, 1); });
            string shown = Do("press manufacture_btn", "press Armors", "press Upper", "press Item", "show");
            Assert.Contains("target_name: Leather Armour", shown);
            Assert.Contains("target_own: x1", shown);
            Assert.Contains("Lock", shown);
            Assert.False(Object.FindObjectOfType<Manufacture>().manufacture_btn.IsEnabled);
            Do("press Preview");
            // Preview loads the recipe's target into the section's preview dummy, so its upper
            // slot becomes 55001.
            Assert.Equal(55001, Object.FindObjectOfType<Manufacture>().GetComponentInChildren<DummySpawner>().upper);
            Assert.Contains("DefenseValue: 39 (+8)", Do("press Character", "show"));
            Do("press Skills");
            Assert.Equal("10", dfControl.FindVisible("Point").ShownText);
        }

        [Fact]
        public void M3_BuyAMissingMaterial_PaysGems()
        {
            // The recipe needs 3 of material 90000 and the character has 1, so Buy offers the
            // missing 2 for 10 gems.
            Camp("m3-device-0001", (st, ch) => { ch.exp = 1000; st.users[ch.user_sn].cash = 50; st.AddItem(ch, 90000, 1); });
            Assert.Contains("Price: [sprite \"Icon_Gem\"] 10", Do("press manufacture_btn", "press Craft", "press Buy", "show"));
            string shown = Do("press OK", "show");
            // 50 gems minus 10 leaves 40, and the material count reads 3 / 3.
            Assert.Contains("gem: 40", shown);
            Assert.Contains("Count: 3 / 3", shown);
            Assert.Equal(3, Count("m3-device-0001", 90000));
            Assert.Contains("Price: [sprite \"Icon_Gem\"] 12", Do("press Buy", "show"));   // Ghoul Fang
            // The second Buy covers the 2 missing Ghoul Fangs (90002) for 12 gems: 40 - 12 = 28.
            Assert.Contains("gem: 28", Do("press OK", "show"));
            Assert.Equal(2, Count("m3-device-0001", 90002));
        }

        [Fact]
        public void M3_NotEnoughGems_ShowsAToast()
        {
            Camp("m3-device-0002", (st, ch) => { ch.exp = 1000; st.users[ch.user_sn].cash = 5; });
            // 5 gems are below the 10-gem price, so nothing is added to the inventory.
            Assert.Contains("Not enough gems.", Do("press manufacture_btn", "press Craft", "press Buy", "press OK", "show"));
            Assert.Equal(0, Count("m3-device-0002", 90000));
        }

        [Fact]
        public void M4_MakeAnItem_ShowsTheResult()
        {
            Camp("m4-device-0001", (st, ch) => { ch.exp = 1000; st.AddItem(ch, 90000, 3); st.AddItem(ch, 90002, 2); });
            string shown = Do("press manufacture_btn", "press Craft", "press ManufactureItem", "press make", "show");
            Assert.Contains("item_name: Novice Gauntlet +1", shown);
            // Making costs 500 gold, so gold goes from 1,000 to 500.
            Assert.Contains("gold: 500", shown);
            Assert.Equal(1, Count("m4-device-0001", 30001));
            // The starter gauntlet 30000 is used up by the recipe, and 30001 takes its place.
            Assert.Equal(0, Count("m4-device-0001", 30000));
        }

        [Fact]
        public void M4_NotEnoughGold_ShowsAToast()
        {
            // 400 gold is below the 500 price, so the make fails and no 30001 is created.
            Camp("m4-device-0002", (st, ch) => { ch.exp = 1000; ch.gold = 400; st.AddItem(ch, 90000, 3); st.AddItem(ch, 90002, 2); });
            Assert.Contains("Not enough gold.", Do("press manufacture_btn", "press Craft", "press ManufactureItem", "press make", "show"));
            Assert.Equal(0, Count("m4-device-0002", 30001));
        }

        [Fact]
        public void M5_GoToInventory_OpensThatType()
        {
            Camp("m5-device-0001", (st, ch) => ch.exp = 1000);
            // to_inventory opens the inventory on the tab of the recipe being viewed: weapons by
            // default, Armors/Upper after those tabs are chosen.
            string shown = Do("press manufacture_btn", "press to_inventory", "show");
            Assert.Contains("title: Inventory", shown);
            Assert.Contains("Name: Novice Gauntlet", shown);
            shown = Do("press Back", "press manufacture_btn", "press Armors", "press Upper", "press to_inventory", "show");
            Assert.Contains("Name: Novice Armour", shown);
        }

        [Fact]
        public void S1_BrowseTheShop_ListsBoxesAndGems()
        {
            Camp("s1-device-0001");
            string shown = Do("press boxshop_btn", "show");
            // The box shop opens on strip tab 3 and lists a gold-priced box and a bone-priced box.
            Shows(shown, "strip: tab 3", "Price: [sprite \"Icon_Gold\"] 1,000", "Price: [sprite \"Icon_Bone\"] 50");
            Assert.Contains("Name: 100 Gems", Do("press Back", "press gemshop_btn", "show"));
        }

        [Fact]
        public void S2_BuyWithBoneAndGem_PaysAndShowsTheReward()
        {
            Camp("s2-device-0001", (st, ch) => st.users[ch.user_sn].cash = 50);
            string shown = Do("press boxshop_btn", "press PremiumItem 1", "show");
            // The bone box costs 50 of the 100 starting bones.
            Assert.Contains("bone: 50", shown);
            Assert.Contains("PremiumRewardItem", shown);
            // Stacks 91000 and 91001 are added together because the box may give either of the two
            // upgrade stones, and the test checks only the total of 3.
            Assert.Equal(3, Server(s => Char("s2-device-0001").inven.Values.Where(i => i.item_index == 91000 || i.item_index == 91001).Sum(i => i.item_count)));   // the Bone Box: upgrade stones
            // BuyAgain buys the same box again and spends the other 50 bones.
            Assert.Contains("bone: 0", Do("press BuyAgain", "show"));
            Do("press Close", "press Back", "press gemshop_btn", "type strip 1");
            Assert.Contains("Contents: Buy 1,000 Gold?", Do("press PremiumItem", "show"));
            shown = Do("press OK", "show");
            Assert.Contains("gem: 40", shown);
            // The gem shop's tab 1 item trades 10 gems for 1,000 gold: gems 50 to 40, gold 1,000
            // to 2,000.
            Assert.Contains("gold: 2,000", shown);
        }

        [Fact]
        public void S2_NotEnoughBones_ShowsAToast()
        {
            Camp("s2-device-0002", (st, ch) => ch.bone = 10);
            Assert.Contains("Not enough bones.", Do("press boxshop_btn", "press PremiumItem 1", "show"));
            // 10 bones are below the 50-bone price, so the failed buy leaves the bones unchanged.
            Assert.Equal(10, Char("s2-device-0002").bone);
        }

        [Fact]
        public void S3_BuyGemsForMoney_UnpaidSendsNothingPaidIsRefusedByTheServer()
        {
            Camp("s3-device-0001");
            // With no test purchase set, pressing the gem pack sends no purchase request to the
            // server.
            Assert.DoesNotContain("Req_InAppPurchase", Printed("press gemshop_btn", "press PremiumItem"));
            AndroidInAppPurchaseManager.SetTestPurchase("com.mivafen.ire.1001");
            // After the test purchase is set, the client sends the purchase request and the server
            // answers with error 901.
            Assert.Contains("Req_InAppPurchase -> Res_InAppPurchase error_code=901", Printed("press PremiumItem"));
            string shown = Do("show");
            Assert.Contains("ToastText: The purchase could not be completed.", shown);
            Assert.Contains("gem: 0", shown);
            // The refused purchase adds no gems, either in the header or in the user's server-side
            // cash.
            Assert.Equal(0, User("s3-device-0001").cash);
            // The next press first consumes the purchase that is still owned before it starts a
            // new one.
            Assert.Contains("consume com.mivafen.ire.1001", Printed("press PremiumItem"));   // ready again: the owned purchase is consumed first
        }
    }
}
