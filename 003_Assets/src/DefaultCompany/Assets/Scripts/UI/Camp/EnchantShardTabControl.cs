/*
 * Lists the player's owned enchant shards for one shard category as collapsible groups inside a
 * scroll panel. Init must run before Select, because it caches the panel, the shard row prefab and
 * the EnchantConfirm target. Select gathers owned shards by group name, builds one group header
 * per group and marks which grades are owned. Each header's button calls ViewShard, which expands
 * that group into one row per owned shard or collapses it again. Each row hands its InventoryData
 * to EnchantConfirm.AddShard, and Unselect clears the cached groups so the next Select rebuilds
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BMNet;
using dfScriptLite;

public class EnchantShardTabControl : TabControl
{
    public ShardGroup shardGroup;

    private GameObject shard_prefab;
    /// <summary>
    /// Maps a group name to the owned shards of that group, sorted by grade; Select fills it,
    /// Unselect empties it, and ViewShard reads it through the header's name.
    /// </summary>
    private Dictionary<string, List<InventoryData>> shard_group = new Dictionary<string, List<InventoryData>>();
    /// <summary>
    /// Header of the group that is currently expanded, or null when none is.
    /// </summary>
    private dfControl select_group;
    /// <summary>
    /// Rows added under select_group, kept so they can be removed when that group collapses.
    /// </summary>
    private List<dfControl> controls = new List<dfControl>();
    private EnchantConfirm confirm;
    private dfScrollPanel panel;

    public override void Init()
    {
        base.Init();

        panel = control as dfScrollPanel;
        shard_prefab = ResourcesMgr.LoadResource("UI/Camp/EnchantItem") as GameObject;
        confirm = FindObjectOfType<EnchantConfirm>();
    }

    public override void Select()
    {
        // Resets the scroll so the rebuilt list starts at the top.
        panel.ScrollPosition = Vector2.zero;
        confirm.SetTabControl(this);

        GameObject group_prefab = ResourcesMgr.LoadResource("UI/Camp/EnchantGroup") as GameObject;

        List<SecureSDataItem> shards = SystemDataMgr.Instance.ItemMgr.FindByType(ItemType.Shard);
        for (int i = 0, max = shards.Count; i < max; i++)
        {
            SecureSDataItem shard = shards[i];
            // Many shard items share one group, so the ContainsKey check keeps each group only
            // once; CheckShardGroup keeps only the groups in this tab's category.
            if (!string.IsNullOrEmpty(shard.Group) && shardGroup == CheckShardGroup(shard.Group) && !shard_group.ContainsKey(shard.Group))
            {
                List<InventoryData> inventories = Player.Instance.InvenMgr.GetOwnItemsByGroup(shard.Group);
                // Sorts by ascending grade, so an expanded group shows its lowest grade first.
                inventories.Sort((x, y) =>
                {
                    SecureSDataItem i1 = SystemDataMgr.Instance.ItemMgr.Find(x.item_index);
                    SecureSDataItem i2 = SystemDataMgr.Instance.ItemMgr.Find(y.item_index);

                    return i1.Grade.CompareTo(i2.Grade);
                });
                if (inventories != null && inventories.Count > 0)
                {
                    shard_group.Add(shard.Group, inventories);
                }
            }
        }

        foreach (var pair in shard_group)
        {
            dfControl control = this.control.AddPrefab(group_prefab);
            AddControl(control);
            // The header's name is the group key; ViewShard looks up shard_group by this name.
            control.name = pair.Key;

            // The first shard definition of the group supplies the header's icon and name.
            SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.FindByGroup(pair.Key, ItemType.Shard)[0];

            dfControl value = control.Controls[0];
            for (int i = value.Controls.Count, j = 0; j < i; j++)
            {
                // Children are matched by exact runtime type, so a subclass of dfPanel, dfButton
                // or dfLabel goes to the final branch.
                dfControl data = value.Controls[j];

                // Panel (Enchant Degree)
                if (data.GetType() == typeof(dfPanel))
                {
                    for (int x = data.Controls.Count, y = 0; y < x; y++)
                    {
                        dfControl data2 = data.Controls[y];

                        foreach (InventoryData inventory in pair.Value)
                        {
                            SecureSDataItem invenItem = SystemDataMgr.Instance.ItemMgr.Find(inventory.item_index);
                            dfLabel label = data2 as dfLabel;
                            // A label is lit when any owned shard's grade maps to its ZOrder
                            // through grade * 0.5 - 1; for example, grade 2 lights ZOrder 0 and
                            // grade 6 lights ZOrder 2. The break keeps a lit label lit, and a
                            // label with no match ends dimmed.
                            if (invenItem.Grade * 0.5 - 1 == data2.ZOrder)
                            {
                                label.BackgroundColor = new Color32(118, 148, 53, 255);
                                label.Color = Color.white;
                                break;
                            }
                            else
                            {
                                label.BackgroundColor = new Color32(38, 38, 38, 255);
                                label.Color = new Color32(71, 71, 71, 255);
                                continue;
                            }
                        }
                    }
                }
                // Button (View)
                else if (data.GetType() == typeof(dfButton))
                {
                    dfButton button = data as dfButton;
                    button.Text = Util.LocalizedNameString("SHARDOPEN");

                    ButtonDataBinding binding = data.GetComponent<ButtonDataBinding>();
                    // The header itself is passed back to ViewShard when its button is pressed.
                    binding.data = control;
                    binding.binding = ViewShard;
                }
                // Label (ItemName)
                else if (data.GetType() == typeof(dfLabel))
                {
                    dfLabel label = data as dfLabel;
                    if (data.name.Equals("ItemName"))
                    {
                        label.Text = Util.LocalizedNameString(item.Index.ToString());
                    }
                }
                else
                {
                    // Sprite (Icon)
                    if (data.name.Equals("Icon"))
                    {
                        dfSprite sprite = data as dfSprite;
                        sprite.SpriteName = item.IconName;
                    }
                }
            }
        }

        base.Select();
    }

    /// <summary>
    /// Toggles the header passed in: it first collapses any expanded group, then expands the new
    /// one unless that was the group just collapsed.
    /// </summary>
    public void ViewShard<T>(T group)
    {
        dfControl select = group as dfControl;

        if (select_group != null)
        {
            int max = controls.Count;

            #region Pannel Scroll Recalculate System
            // When the newly chosen header sits above the expanded one, the scroll y grows by 110
            // per removed row; for example, with 3 rows open it rises by 330.
            if (select.ZOrder < select_group.ZOrder)
            {
                panel.ScrollPosition -= new Vector2(0, -110 * max);
            }
            #endregion

            for (int i = 0; i < max; i++)
            {
                dfControl remove = controls[i];
                select_group.RemoveControl(remove);
                // 110 is the collapsed header height, and each expanded row adds the same amount.
                select_group.Height = 110;
                Destroy(remove.gameObject);
            }
            controls.Clear();

            dfButton prev_button = select_group.GetComponentInChildren<dfButton>();
            prev_button.Text = Util.LocalizedNameString("SHARDOPEN");

            // Pressing the open group's own button only collapses it.
            if (select_group == select)
            {
                select_group = null;
                return;
            }
        }

        select_group = select;

        dfButton button = select_group.GetComponentInChildren<dfButton>();
        button.Text = Util.LocalizedNameString("SHARDCLOSE");

        // Keyed by the header's name, which Select set to the group name.
        List<InventoryData> shards = shard_group[select.name];
        for (int i = shards.Count, j = 0; j < i; j++)
        {
            InventoryData shard = shards[j];

            select_group.Height += 110;

            dfControl control = select.AddPrefab(shard_prefab);
            // Places the row at the group's new bottom edge. For example, if rows are 110 tall,
            // the first row goes to y 110 after the height grows from 110 to 220.
            control.RelativePosition = new Vector3(0, select_group.Height - control.Height);
            controls.Add(control);

            for (int x = control.Controls.Count, y = 0; y < x; y++)
            {
                dfControl data = control.Controls[y];

                // Button (Confirm)
                if (data.GetType() == typeof(dfButton))
                {
                    ButtonDataBinding binding = data.GetComponent<ButtonDataBinding>();
                    binding.data = shard;
                    // Pressing a row's button passes that shard's InventoryData to EnchantConfirm.
                    binding.binding = confirm.AddShard;

                    dfLabel label = data.GetComponentInChildren<dfLabel>();
                    label.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(SystemDataMgr.Instance.ItemMgr.Find(shard.item_index).BuyPrice));
                }
                // Label (ItemName), (SkillPoint)
                else if (data.GetType() == typeof(dfLabel))
                {
                    dfLabel label = data as dfLabel;
                    if (data.name.Equals("ItemName"))
                    {
                        label.Text = Util.LocalizedNameString(shard.item_index.ToString());
                    }
                    else if (data.name.Equals("SkillPoint"))
                    {
                        SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(shard.item_index);
                        // Only the shard's first skill point is shown.
                        SecureSDataItemLookup.SkillPoint skillpoint = item.Lookup.SkillPoints[0];
                        label.Text = Util.AppendString(Util.LocalizedNameString(skillpoint.Type.ToString()), " +", skillpoint.Value);
                    }
                    else
                    {
                        // Any other label shows the owned count.
                        label.Text = string.Format(Util.LocalizedContentsString("COUNT"), shard.item_count);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a shard group name to its category. Names not listed return None, so they show only on
    /// a tab whose shardGroup is None.
    /// </summary>
    public ShardGroup CheckShardGroup(string group)
    {
        ShardGroup rv = ShardGroup.None;

        switch (group)
        {
            case "AddAttackPower":      // (12) Offensive
            case "AddCriticalRate":
            case "AddFirePower":
            case "AddWindPower":
            case "AddElectronicPower":
            case "AddDarknessPower":
            case "AddGroggyPower":
            case "AddStunPower":
            case "AddWeakPower":
            case "AddPoisonPower":
            case "AddExplosionPower":
            case "Berserker":
                rv = ShardGroup.Offensive;
                break;

            case "AddDefensePower":     // (12) Defensive
            case "AddFireResist":
            case "AddWindResist":
            case "AddElectronicResist":
            case "AddDarknessResist":
            case "AddStunImmune":
            case "AddWeakImmune":
            case "AddPoisonImmune":
            case "AddExplosionImmune":
            case "UpgradeEvade":
            case "AddGuardLevel":
            case "AutoRecovery":
                rv = ShardGroup.Defensive;
                break;

            case "AddMaxHP":            // (8) Assisted Ability
            case "AddMaxST":
            case "AddRecoveryST":
            case "DecSpendST":
            case "AddRewardExp":
            case "AddRewardGold":
            case "AddRewardItem":
            case "AddRewardTooth":
                rv = ShardGroup.Assisted;
                break;
        }

        return rv;
    }

    public override void Unselect()
    {
        // Drops the cached groups and row references so the next Select rebuilds from the current
        // inventory.
        select_group = null;
        shard_group.Clear();
        controls.Clear();

        base.Unselect();
    }
}
