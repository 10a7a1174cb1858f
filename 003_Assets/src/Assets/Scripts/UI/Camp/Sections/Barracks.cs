/*
 * Drives the inventory screen. Selecting an item enables the equip, upgrade, enchant and sell
 * buttons according to the item's category and state. Weapon and armor selections are recorded in
 * preview_items, and both item_info and whichever info tab is active get refreshed. Equipping
 * waits for a server reply before updating tab_control. Upgrade, enchant and sell open confirm
 * panels, and closing a panel resets tab_control and the buttons. SetTabControl must have been
 * called before any Close method or GoToManufacture runs, because they dereference tab_control.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class Barracks : Section {
    public TabController tabController;
    public TabController infoTabController;
    public ItemInformation item_info;

    public dfButton equip_button = null;
    public dfButton upgrade_button = null;
    public dfButton enchant_button = null;
    public dfButton sell_button = null;

    public UpgradeConfirm upgrade = null;
    public EnchantConfirm enchant = null;
    public UpgradeReward upgrade_reward = null;
    public SellConfirm sell = null;

    public dfPanel upgrade_panel = null;
    public dfPanel enchant_panel = null;
    public dfPanel sell_panel = null;

    public dfSprite upgrade_highlight = null;

    private InventoryTabControl tab_control = null;
    /// <summary>
    /// Selected inventory entry, set by SelectItem and nulled by Clear and CloseEnchant;
    /// UpgradeItem and EnchantItem read it without a null check.
    /// </summary>
    private InventoryData curItem = null;
    public InventoryData CurItem {
        get {
            return curItem;
        }
    }

    private Dictionary<SkillType, GameObject> skill_list = null;
    /// <summary>
    /// Holds at most one item per ItemType for the preview tab, and all weapon types share one
    /// slot: selecting a Blade and then a Lance leaves only the Lance. Armor pieces of different
    /// types accumulate, so a Head followed by Boots keeps both.
    /// </summary>
    private Dictionary<ItemType, SecureSDataItem> preview_items = new Dictionary<ItemType, SecureSDataItem>();

    protected override void Init() {
        base.Init();

        item_info.Init();

        // Paired with the Respawn call at the end of Clear.
        CampMgr.Instance.Despawn();
    }

    protected override void SetTitle() {
        CampMgr.Instance.SetTitle("INVENTORY");
    }

    /// <summary>
    /// Disables all four buttons, but curItem is left as it is, so SetInformation may still show
    /// the last selection.
    /// </summary>
    public void Reset() {
        equip_button.IsEnabled = false;
        upgrade_button.IsEnabled = false;
        enchant_button.IsEnabled = false;
        sell_button.IsEnabled = false;

        item_info.Reset();
        SetInformation();
    }

    public void SetTabControl(InventoryTabControl tabcontrol) {
        tab_control = tabcontrol;
    }

    protected override void Clear() {
        // The panels are closed before tab_control is nulled, because both Close methods call
        // tab_control.Reset when their panel is visible.
        CloseEnchant();
        CloseUpgrade();

        tab_control = null;
        curItem = null;

        item_info.Clear();

        preview_items.Clear();

        CampMgr.Instance.SetAlram();

        CampMgr.Instance.Respawn();
    }

    /// <summary>
    /// The argument is cast with as, so it is expected to be an InventoryData; its item_index is
    /// looked up in the item table right away.
    /// </summary>
    public void SelectItem<T>(T info) {
        curItem = info as InventoryData;

        SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);
        if (data.Category == ItemCategory.Weapon || data.Category == ItemCategory.Armor || data.Category == ItemCategory.Accessory) {
            equip_button.IsEnabled = true;

            // Accessories can be equipped but never upgraded or enchanted. Items that are not
            // weapons, armor or accessories get all three buttons disabled.
            if (data.Category == ItemCategory.Accessory) {
                upgrade_button.IsEnabled = false;
                enchant_button.IsEnabled = false;
            }
            else {
                if (data.Category == ItemCategory.Weapon) {
                    if (preview_items.ContainsKey(ItemType.Gauntlet)) {
                        preview_items.Remove(ItemType.Gauntlet);
                    }
                    if (preview_items.ContainsKey(ItemType.Blade)) {
                        preview_items.Remove(ItemType.Blade);
                    }
                    if (preview_items.ContainsKey(ItemType.Lance)) {
                        preview_items.Remove(ItemType.Lance);
                    }
                    if (preview_items.ContainsKey(ItemType.Shackle)) {
                        preview_items.Remove(ItemType.Shackle);
                    }
                }
                else {
                    if (preview_items.ContainsKey(data.Type)) {
                        preview_items.Remove(data.Type);
                    }
                }
                // The matching key was removed just above, so Add cannot hit a duplicate key.
                preview_items.Add(data.Type, data);

                upgrade_button.IsEnabled = true;
                enchant_button.IsEnabled = true;
            }
        }
        else {
            equip_button.IsEnabled = false;
            upgrade_button.IsEnabled = false;
            enchant_button.IsEnabled = false;
        }

        // Selling is allowed only when the item has a sell type and its state is IDLE, for example
        // not equipped or locked.
        if (data.SellType != TradeType.None && curItem.item_state == InventoryData.ITEM_STATE.IDLE) {
            sell_button.IsEnabled = true;
        }
        else {
            sell_button.IsEnabled = false;
        }

        item_info.SetInformation<T>(info);
        SetInformation();
    }

    public void EquipItem() {
        if (curItem != null) {
            // tab_control and the info tab are updated only in OnEquipItem, after the server call
            // returns.
            WebController.Instance.ChangeItem(curItem, OnEquipItem<object>);
        }
    }

    public void SellItem() {
        if (curItem != null) {
            sell.SetSellData(curItem);
            sell_panel.IsVisible = true;
        }
    }

    public void CloseSell() {
        sell.Clear();
        sell_panel.IsVisible = false;

        tab_control.Reset();
        Reset();
    }

    public void UpgradeItem() {
        SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(CurItem.item_index);
        // An UpgradeIndex of 0 means there is no next upgrade step, so a toast is shown and the
        // panel stays closed.
        if (item.UpgradeIndex != 0) {
            upgrade.SetUpgradeData(CurItem);
            upgrade_panel.IsVisible = true;
        }
        else {
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("FULLUPGRADE"));
        }
    }

    public void CloseUpgrade() {
        // Does nothing when the panel is hidden, which makes the unconditional call from Clear
        // harmless.
        if (upgrade_panel.IsVisible) {
            upgrade.Clear();
            upgrade_panel.IsVisible = false;

            tab_control.Reset();
            Reset();

            // The highlight is hidden once the saved user-data entry exists.
            if (SaveDataMgr.ExistUserData("?tag=FIRSTUPGRADE")) {
                upgrade_highlight.IsVisible = false;
            }
        }
    }

    public void ViewReward(InventoryData before, InventoryData reward_item) {
        upgrade_reward.Set(before, reward_item);
    }

    public void EnchantItem() {
        SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(CurItem.item_index);
        // Items with no gem sockets get a toast instead of the enchant panel.
        if (item.MaxGemSocket > 0) {
            // enchant.Init runs before SetEnchantData on every opening.
            enchant.Init(CurItem);
            enchant.SetEnchantData(CurItem);
            enchant_panel.IsVisible = true;
        }
        else {
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOSLOT"));
        }
    }

    public void CloseEnchant() {
        if (enchant_panel.IsVisible) {
            enchant_panel.IsVisible = false;
            enchant.Clear();

            tab_control.Reset();

            // Unlike CloseUpgrade and CloseSell, this drops the selection, so the following Reset
            // redraws the info tab in its no-item state.
            curItem = null;

            Reset();
        }
    }

    private void OnEquipItem<T>(T data) {
        tab_control.EquipItem(curItem);

        SetInformation();
    }

    /// <summary>
    /// Chooses the refresh by the exact runtime type of the current info tab, so a subclass of any
    /// of these tabs matches no branch and is left unchanged.
    /// </summary>
    public void SetInformation() {
        TabControl infotab = infoTabController.CurControl;
        if (infotab != null) {
            System.Type type = infotab.GetType();

            if (type == typeof(InventoryPreviewTabControl)) {
                InventoryPreviewTabControl previewControl = infotab as InventoryPreviewTabControl;

                // The preview uses the collected items only when something is selected and at
                // least one item was recorded; otherwise it falls back to the default respawn.
                if (CurItem != null && preview_items.Count != 0) {
                    previewControl.RespawnPreview(preview_items);
                }
                else {
                    previewControl.Respawn();
                }
            }
            else if (type == typeof(InventoryCharacterInfoTabControl)) {
                InventoryCharacterInfoTabControl charactercontrol = infotab as InventoryCharacterInfoTabControl;

                if (CurItem != null) {
                    charactercontrol.SetInformation<InventoryData>(CurItem);
                }
                else {
                    charactercontrol.SetInformation();
                }
            }
            else if (type == typeof(InventorySkillTabControl)) {
                InventorySkillTabControl skillcontrol = infotab as InventorySkillTabControl;

                if (CurItem != null) {
                    skillcontrol.SetPreviewSkills<InventoryData>(CurItem);
                }
                else {
                    skillcontrol.ResetSkills();
                }
            }
        }
    }

    public override void ViewSection() {
        // The upgrade highlight is hidden when the saved entry exists, unless the player is
        // exactly level 2.
        if(Player.Instance.Level != 2 && SaveDataMgr.ExistUserData("?tag=FIRSTUPGRADE")) {
            upgrade_highlight.IsVisible = false;
        }

        // base.ViewSection runs only in the callback, after the inventory has arrived.
        WebController.Instance.GetInventory(OnGetInventory<object>);
    }

    public void OnGetInventory<T>(T data) {
        base.ViewSection();
    }

    /// <summary>
    /// Maps the item type to one of the outer tabs 0 to 3, and types not listed stay on tab 0. It
    /// then looks for the inner tab control with the same itemType and uses its ZOrder as the inner
    /// start tab. For Boots, for example, outer tab 1 is chosen and the inner start becomes the
    /// ZOrder of the Boots control. If no inner control matches, the inner start tab is left
    /// unchanged.
    /// </summary>
    public void SetStartTab(ItemType type) {
        byte startTabIndex = 0;
        switch (type) {
            case ItemType.Gauntlet:
            case ItemType.Blade:
            case ItemType.Lance:
            case ItemType.Shackle:
                startTabIndex = 0;
                break;
            case ItemType.Head:
            case ItemType.Upper:
            case ItemType.Gloves:
            case ItemType.Boots:
            case ItemType.Lower:
                startTabIndex = 1;
                break;
            case ItemType.Ring:
            case ItemType.Bracelet:
            case ItemType.Necklace:
                startTabIndex = 2;
                break;
            case ItemType.Shard:
            case ItemType.Material:
            case ItemType.WeaponUpgrade:
            case ItemType.ArmorUpgrade:
            case ItemType.Recovery:
                startTabIndex = 3;
                break;
        }

        tabController.StartTab = startTabIndex;

        dfControl control = tabController.strip.TabPages.Controls[startTabIndex];
        // The panel is activated before the child searches below, because GetComponentsInChildren
        // without includeInactive skips inactive objects.
        panel.gameObject.SetActive(true);

        TabController itemtabController = control.GetComponentInChildren<TabController>();
        InventoryTabControl[] tabcontrols = control.GetComponentsInChildren<InventoryTabControl>();

        for (int i = 0, max = tabcontrols.Length; i < max; ++i) {
            InventoryTabControl tabcontrol = tabcontrols[i];

            if (tabcontrol.itemType == type) {
                itemtabController.StartTab = (byte)tabcontrol.GetComponent<dfControl>().ZOrder;
                break;
            }
        }
    }

    public void GoToManufacture() {
        // Opens the manufacture screen on the item type of the current tab_control, which must be
        // set.
        CampMgr.Instance.ViewManufacture(tab_control.itemType);
    }
}
