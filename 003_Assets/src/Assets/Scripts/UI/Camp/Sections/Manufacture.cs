/*
 * Crafting screen. Selecting a recipe records weapon and armor results for the preview. The
 * manufacture button is enabled only when the level, quest and achievement requirements all pass,
 * and the info panels are refreshed. SelectManufacture hands the recipe to the confirm dialog;
 * when crafting succeeds, the reward is shown and the tab is reset. ViewSection fetches the
 * inventory and then the quest list before showing the section.
 */
using UnityEngine;
using BMNet;
using System.Collections.Generic;
using System;

public class Manufacture : Section {
    public TabController tabController;
    public ManufactureConfirm confirm = null;
    public ManufactureReward reward = null;
    public TabController infoTabController;
    public ItemInformation item_info;

    public dfButton manufacture_btn = null;

    public dfSprite weapon_alram;
    public dfSprite armor_alram;
    public dfSprite accessory_alram;
    public dfSprite expendable_alram;

    private ManufactureTabControl tab_control = null;
    /// <summary>
    /// Selected recipe, set by SelectItem and nulled by Clear; SelectManufacture passes it on as it
    /// stands.
    /// </summary>
    private SDataRecipe curRecipe = null;
    public SDataRecipe CurRecipe {
        get {
            return curRecipe;
        }
    }

    private Dictionary<SkillType, GameObject> skill_list = null;
    /// <summary>
    /// Follows the same slot rule as the inventory screen: all weapon types share one slot. Results
    /// that are not weapons or armor are never added.
    /// </summary>
    private Dictionary<ItemType, SecureSDataItem> preview_items = new Dictionary<ItemType, SecureSDataItem>();

    protected override void Init() {
        base.Init();
        item_info.Init();
    }

    protected override void SetTitle() {
        CampMgr.Instance.SetTitle("MANUFACTURE");
    }

    public void SetTabControl(ManufactureTabControl tabcontrol) {
        tab_control = tabcontrol;
    }

    public void CancelManufacture() {
        confirm.Clear();
    }

    private void ViewReward(InventoryData reward_item) {
        reward.Set(SystemDataMgr.Instance.ItemMgr.Find(reward_item.item_index));
    }

    public void SelectManufacture() {
        confirm.SetManufactureData(curRecipe, OnStartManufacture);
    }

    private void OnStartManufacture(Res_ItemManuFacture packet) {
        // The confirm data is reset before the reward is shown and the recipe tab is reset.
        confirm.ResetManufactureData();
        ViewReward(packet.rewards_item);

        tab_control.Reset();
    }

    public void SelectItem<T>(T recipe) {
        curRecipe = recipe as SDataRecipe;

        SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(curRecipe.ResultIndex);
        if (data.Category == ItemCategory.Weapon || data.Category == ItemCategory.Armor) {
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
            preview_items.Add(data.Type, data);
        }

        // There are three gates, checked in order. Each later gate runs only if the earlier ones
        // passed, and it sets the flag back to false until its own condition holds. For example,
        // with MakeNeedLevel 10 at player level 12, QuestIndex 5, QuestLevel 2 and a saved map {5:
        // 1}, the level gate passes and the quest gate fails because 1 is less than 2, so the
        // button is disabled.
        bool isNewAble = false;

        Dictionary<int, int> clear_quest = null;
        // A saved map from quest index to cleared value, which can be null if nothing was saved.
        SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out clear_quest);

        if (curRecipe.MakeNeedLevel <= Player.Instance.Level) {
            isNewAble = true;
        }
        
        if (isNewAble && curRecipe.QuestIndex != 0) {
            isNewAble = false;
            int cleared = 0;
            // A quest requirement that is missing from the saved map leaves the button disabled.
            if (clear_quest != null && clear_quest.TryGetValue(curRecipe.QuestIndex, out cleared) == true) {
                if (curRecipe.QuestLevel <= cleared) {
                    isNewAble = true;
                }
            }
        }
        
        // Only the first ended achievement with a matching index is checked, and its grade must be
        // at least AchievementGrade. A null manager leaves the button disabled.
        if (isNewAble && curRecipe.AchievementIndex != 0) {
            isNewAble = false;
            
            AchievementMgr mgr = Player.Instance.AchievementMgr;
            if (mgr != null) {
                List<Achievement> clearPoorAchiList = mgr.GetEndAchievements();
                for (int i = 0, max = clearPoorAchiList.Count; i < max; ++i) {
                    Achievement ach = clearPoorAchiList[i];
                    if (ach.Index == curRecipe.AchievementIndex) {
                        if (ach.Grade >= curRecipe.AchievementGrade) {
                            isNewAble = true;
                        }
                        break;
                    }
                }
            }
        }

        manufacture_btn.IsEnabled = isNewAble;

        item_info.SetInformation<T>(recipe);
        SetInformation();
    }

    public void SetInformation() {
        TabControl infotab = infoTabController.CurControl;
        if (infotab != null) {
            // The result item is looked up only when a recipe is selected, so the character and
            // skill tabs fall back to their defaults otherwise.
            SecureSDataItem item = null;
            if(curRecipe != null) {
                item = SystemDataMgr.Instance.ItemMgr.Find(curRecipe.ResultIndex);
            }
            System.Type type = infotab.GetType();

            if (type == typeof(RecipeTabControl)) {
                RecipeTabControl recipeControl = infotab as RecipeTabControl;
                if (curRecipe != null) {
                    recipeControl.SetInformation(curRecipe);
                }
            }
            else if (type == typeof(ManufacturePreviewTabControl)) {
                ManufacturePreviewTabControl previewControl = infotab as ManufacturePreviewTabControl;
                // Unlike the inventory screen, the preview is always rebuilt from preview_items,
                // even when it is empty.
                previewControl.RespawnPreview(preview_items);
            }
            else if (type == typeof(ManufactureCharacterInfoTabControl)) {
                ManufactureCharacterInfoTabControl charactercontrol = infotab as ManufactureCharacterInfoTabControl;
                if (item != null) {
                    charactercontrol.SetInformation<SecureSDataItem>(item);
                }
                else {
                    charactercontrol.SetInformation();
                }
            }
            else if (type == typeof(ManufactureSkillTabControl)) {
                ManufactureSkillTabControl skillcontrol = infotab as ManufactureSkillTabControl;
                if (item != null) {
                    skillcontrol.SetPreviewSkills<SecureSDataItem>(item);
                }
                else {
                    skillcontrol.ResetSkills();
                }
            }
        }
    }

    public override void ViewSection() {
        // Starts the chain GetInventory, then GetQuests, then OnViewSection; base.ViewSection runs
        // only after both server calls have returned.
        GetInventory();
    }

    /// <summary>
    /// Hides all four category badges, then shows one for each category that occurs among the
    /// recipes' results. An empty list leaves all of them hidden, and other categories are ignored.
    /// </summary>
    public void SetAlram(List<SDataRecipe> recepies) {
        weapon_alram.IsVisible = false;
        armor_alram.IsVisible = false;
        accessory_alram.IsVisible = false;
        expendable_alram.IsVisible = false;
        for (int i = 0, max = recepies.Count; i < max; ++i) {
            SDataRecipe recepie = recepies[i];
            SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(recepie.ResultIndex);
            switch (data.Category) {
                case ItemCategory.Weapon:
                    weapon_alram.IsVisible = true;
                    break;
                case ItemCategory.Armor:
                    armor_alram.IsVisible = true;
                    break;
                case ItemCategory.Accessory:
                    accessory_alram.IsVisible = true;
                    break;
                case ItemCategory.Expendable:
                    expendable_alram.IsVisible = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Uses the same mapping as the inventory screen: outer tab 0 to 3 by item type, unlisted types
    /// go to 0, and the inner start tab becomes the ZOrder of the control whose itemType matches.
    /// </summary>
    public void SetStartTab(BMNet.ItemType type) {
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
        // Activated before the child search, because GetComponentsInChildren without
        // includeInactive skips inactive objects.
        panel.gameObject.SetActive(true);

        TabController itemtabController = control.GetComponentInChildren<TabController>();
        ManufactureTabControl[] tabcontrols = control.GetComponentsInChildren<ManufactureTabControl>();

        for (int i = 0, max = tabcontrols.Length; i < max; ++i) {
            ManufactureTabControl tabcontrol = tabcontrols[i];

            if (tabcontrol.itemType == type) {
                itemtabController.StartTab = (byte)tabcontrol.GetComponent<dfControl>().ZOrder;
                break;
            }
        }
    }

    protected override void Clear() {
        // The confirm dialog is cleared before the selection and preview are dropped.
        CancelManufacture();

        curRecipe = null;

        item_info.Clear();

        preview_items.Clear();

        CampMgr.Instance.SetAlram();
    }

    private void GetInventory() {
        WebController.Instance.GetInventory(GetQuests<object>);
    }

    private void GetQuests<T>(T data) {
        WebController.Instance.GetQuestList(OnViewSection<object>);
    }

    private void OnViewSection<T>(T data) {
        base.ViewSection();
    }

    public void GoToBarracks() {
        // Opens the inventory screen on the item type of the current tab_control, which must have
        // been set through SetTabControl.
        CampMgr.Instance.ViewBarracks(tab_control.itemType);
    }
}
