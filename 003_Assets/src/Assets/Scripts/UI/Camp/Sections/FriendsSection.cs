/*
 * Shows a friend's equipped items. ViewFirendInfo fills the scroll list with one prefab control
 * per worn item, records each one in items, and selects the first automatically. Selecting an item
 * moves the visible Frame child to it and shows its details in item_info. HideFirendInfo clears
 * the selection, the map and the list together. Friend must be set before ViewFirendInfo is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendsSection : Section {

    public dfLabel friends_tip;

    public dfPanel friend_information;

    public dfTabstrip infoTabStrip;

    public dfScrollPanel item_list;
    public ItemInformation item_info;

    /// <summary>
    /// Visible exactly when Player.Instance.new_friend is set.
    /// </summary>
    public dfSprite request_alram;

    public Color32 select_color = Color.white;
    public Color32 unselect_color = Color.gray;

    /// <summary>
    /// Maps each listed worn item to its list control. SelectItem and UnSelectItem look items up
    /// here, so any item passed to them must already be in the list, because the indexer throws for
    /// unknown keys.
    /// </summary>
    private Dictionary<BMNet.WearItemData, dfControl> items = new Dictionary<BMNet.WearItemData, dfControl>();

    private BMNet.OtherCharacterData friend;
    public BMNet.OtherCharacterData Friend {
        get {
            return friend;
        }
        set {
            friend = value;
        }
    }

    /// <summary>
    /// Null until the first item is added; SetItemList uses this to auto-select only the first
    /// entry.
    /// </summary>
    private BMNet.WearItemData select_item = null;

    protected override void Init() {
        SetAlram();

        base.Init();
    }

    protected override void SetTitle() {
        CampMgr.Instance.SetTitle("FRIENDS");
    }

    protected override void Clear() {
    
    }

    public void SetAlram() {
        if(Player.Instance.new_friend) {
            request_alram.IsVisible = true;
        }
        else {
            request_alram.IsVisible = false;
        }

        // Also refreshes the camp-wide alarm, so the camp badge follows the friend-request flag.
        CampMgr.Instance.SetAlram();
    }

    public void ViewFirendInfo() {
        item_info.Init();

        string tip = Util.LocalizedContentsString("FRIENDSINFORMATION");
        // The localized text is a format string, and the friend's character name fills its
        // placeholder.
        friends_tip.Text = string.Format(tip, Friend.character_name);

        friend_information.IsVisible = true;

        SetItemList();
    }

    public void HideFirendInfo() {
        friend_information.IsVisible = false;

        // select_item is reset so that the next SetItemList auto-selects the first item again.
        select_item = null;
        items.Clear();
        item_info.Clear();

        ClearItemList();
    }

    public void SetInformation() {
        // Uses the TabControl on the page of the selected tab and dispatches on its exact runtime
        // type; any other type is ignored.
        TabControl infotab = infoTabStrip.TabPages.Controls[infoTabStrip.SelectedIndex].GetComponent<TabControl>();
        System.Type type = infotab.GetType();

        if (type == typeof(FriendPreviewTabControl)) {
            FriendPreviewTabControl previewControl = infotab as FriendPreviewTabControl;
            previewControl.Respawn();
        }
        else if (type == typeof(FriendCharacterInfoTabControl)) {
            FriendCharacterInfoTabControl charactercontrol = infotab as FriendCharacterInfoTabControl;
            charactercontrol.SetInformation();
        }
        else if (type == typeof(FriendSkillTabControl)) {
            FriendSkillTabControl skillcontrol = infotab as FriendSkillTabControl;
            skillcontrol.SetSkills();
        }
    }

    /// <summary>
    /// For each worn item, adds a prefab to the list and configures its children by name. Children
    /// with names not handled in the switch are left as the prefab has them.
    /// </summary>
    private void SetItemList() {
        GameObject itemPrefab = ResourcesMgr.LoadResource("UI/Camp/Item") as GameObject;

        for (int i = 0, max = friend.wear_item.Count; i < max; ++i) {
            BMNet.WearItemData friend_item = friend.wear_item[i];
            SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(friend_item.item_index);
            dfControl itemControl = item_list.AddPrefab(itemPrefab) as dfControl;
            // The control is registered before SelectItem or UnSelectItem runs below, because both
            // look it up in items.
            items.Add(friend_item, itemControl);

            for (int controlIndex = 0, max2 = itemControl.Controls.Count; controlIndex < max2; ++controlIndex) {
                dfControl control = itemControl.Controls[controlIndex];

                switch (control.name) {
                    case "Icon":
                        dfSprite iconSprite = control as dfSprite;
                        iconSprite.SpriteName = item.IconName;
                        break;
                        
                    case "Equip":
                        control.IsVisible = false;
                        break;
                        
                    case "Lock":
                        control.IsVisible = false;
                        break;
                        
                    case "Collected":
                        control.IsVisible = false;
                        break;
                        
                    case "Frame":
                        control.IsVisible = false;
                        break;

                    case "Alram":
                        control.IsVisible = false;
                        break;

                    case "Element":
                        // Element and Abnormal icons are hidden when the lookup type is None;
                        // otherwise the sprite name is built by appending the prefix, the enum
                        // value and the suffix.
                        if (item.Lookup.ElementType == ElementType.None) {
                            control.IsVisible = false;
                        }
                        else {
                            dfSprite elementSprite = control as dfSprite;
                            elementSprite.SpriteName = Util.AppendString("Icon_Stat_", item.Lookup.ElementType, "Power");
                        }
                        break;

                    case "Abnormal":
                        if (item.Lookup.AbnormalType == AbnormalType.None) {
                            control.IsVisible = false;
                        }
                        else {
                            dfSprite abnormalSprite = control as dfSprite;
                            abnormalSprite.SpriteName = Util.AppendString("Icon_Stat_", item.Lookup.AbnormalType, "Power");
                        }
                        break;
                        
                    case "Background":
                        dfSprite backSprite = control as dfSprite;
                        backSprite.SpriteName = Util.GetItemGradeIcon(item.Grade);
                        break;

                    case "Name":
                        dfLabel nameLabel = control as dfLabel;
                        nameLabel.Text = Util.LocalizedNameString(item.Index.ToString());
                        break;
                        
                    case "Grade":
                        dfLabel gradeLabel = control as dfLabel;
                        gradeLabel.Text = string.Format(Util.LocalizedContentsString("GRADE"), item.Grade);
                        gradeLabel.Color = Util.GetItemGradeColor(item.Grade);
                        break;
                        
                    case "Count":
                        control.IsVisible = false;
                        break;
                }
            }

            ButtonDataBinding button = itemControl.GetComponent<ButtonDataBinding>();
            button.data = friend_item;
            // Clicking the entry calls SelectItem with the bound worn-item data.
            button.binding = SelectItem<object>;

            // Only the first item is auto-selected, because select_item is non-null from then on;
            // later items take the unselect path.
            if (select_item == null) {
                SelectItem<BMNet.WearItemData>(friend_item);
            }
            else {
                UnSelectItem(friend_item);
            }
        }
    }

    public void UnSelectItem(BMNet.WearItemData item) {
        // A null item is accepted, which covers the first selection when nothing was selected
        // before.
        if (item != null) {
            dfControl control = items[item];
            for (int i = 0; i < control.Controls.Count; ++i) {
                dfControl controlback = control.Controls[i];
                if (controlback.name == "Frame") {
                    controlback.IsVisible = false;
                }
            }
        }
    }

    public void SelectItem<T>(T data) {
        // The previous selection's Frame is hidden before the new one is shown, so at most one
        // Frame stays visible.
        UnSelectItem(select_item);

        BMNet.WearItemData item = data as BMNet.WearItemData;

        select_item = item;
        dfControl control = items[item];
        for (int i = 0; i < control.Controls.Count; ++i) {
            dfControl controlback = control.Controls[i];
            if (controlback.name == "Frame") {
                controlback.IsVisible = true;
            }
        }
        item_info.SetInformation<BMNet.WearItemData>(item);
    }

    private void ClearItemList() {
        items.Clear();

        // items is cleared together with the child controls so that no stale keys point at removed
        // controls.
        Util.AllRemoveChildControl(item_list);
    }
}
