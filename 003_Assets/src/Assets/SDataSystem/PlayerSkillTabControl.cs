/*
 * Recomputes the skill points shown in a skill tab, either as a preview of wearing one item or
 * from the player's current equipment. Both paths clear the inherited skills_point, add each
 * item's points through AbilityCalculator.GetSkillPoint, redraw with SetSkills and then update
 * skill_info.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class PlayerSkillTabControl : SkillTabControl
{
    public override void Select ()
    {
        // skill_info is reset before the base selection logic runs.
        skill_info.Init();

        base.Select ();
    }

    public void SetPreviewSkills<T> (T item)
    {
        List<InventoryData> changed_items = new List<InventoryData> ();
        InventoryData changed_item = null;
        SecureSDataItem sitem = null;
        // The item may be static item data, wrapped in a new InventoryData carrying only its
        // index, or an InventoryData whose static data is looked up; the exact type is compared,
        // so any other type takes the else branch.
        if (item.GetType () == typeof(SecureSDataItem)) {
            sitem = item as SecureSDataItem;
            changed_item = new InventoryData ();
            changed_item.item_index = (sitem as SecureSDataItem).Index;
        } else {
            changed_item = item as InventoryData;
            sitem = SystemDataMgr.Instance.ItemMgr.Find (changed_item.item_index);
        }
        changed_items.Add (changed_item);

        List<InventoryData> equipped_items = Player.Instance.InvenMgr.GetEquippedItems ();

        for (int i = 0, max = equipped_items.Count; i < max; ++i) {
            InventoryData equipped_item = equipped_items[i];
            if (equipped_item != null) {
                SecureSDataItem sdata_item = SystemDataMgr.Instance.ItemMgr.Find (equipped_item.item_index);
                // An equipped item stays in the preview when it would not be swapped out: a weapon
                // stays unless the previewed item is a weapon, and a non-weapon stays unless it
                // has the same Type as the previewed item.
                if ((sdata_item.Category == ItemCategory.Weapon && sitem.Category != ItemCategory.Weapon)
                    || (sdata_item.Category != ItemCategory.Weapon && sdata_item.Type != sitem.Type)) {
                    changed_items.Add (equipped_item);
                }
            }
        }

        skills_point.Clear ();

        for (int i = 0, max = changed_items.Count; i < max; ++i) {
            InventoryData changed = changed_items[i];
            AbilityCalculator.GetSkillPoint (changed, ref skills_point);
        }

        SetSkills ();

        // The detail panel shows the previewed item itself.
        skill_info.SetData<T> (item);
    }

    public void ResetSkills ()
    {
        skills_point.Clear ();

        List<InventoryData> equipped_items = Player.Instance.InvenMgr.GetEquippedItems ();

        for (int i = 0, max = equipped_items.Count; i < max; ++i) {
            InventoryData equipped_item = equipped_items[i];
            AbilityCalculator.GetSkillPoint (equipped_item, ref skills_point);
        }

        SetSkills ();

        // Cleared and then refilled with the player's own information instead of a previewed item.
        skill_info.Clear ();
        skill_info.SetInformation ();
    }
}
