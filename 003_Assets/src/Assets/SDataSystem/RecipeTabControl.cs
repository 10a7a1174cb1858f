/*
 * Shows one crafting recipe: the result's icon, name and owned count, the price, level, quest and
 * achievement requirements, and its materials. Each requirement label turns white when the player
 * meets it and red when not. Wake finds the scene's Manufacture object, and Select hands over to
 * it; SetInformation fills everything from one recipe.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class RecipeTabControl : TabControl
{
    public dfSprite target_icon;
    public dfLabel target_name;
    public dfLabel target_own;

    public dfControl[] materials;
    public dfLabel price;
    public dfLabel level;
    public dfLabel quest;
    public dfLabel achievement;

    private Manufacture manufacture;

    public override void Wake ()
    {
        // Found once before the base Wake; Select depends on it being present.
        manufacture = GameObject.FindObjectOfType<Manufacture> ();
        base.Wake ();
    }

    public override void Select ()
    {
        base.Select ();
        manufacture.SetInformation ();
    }

    /// <summary>
    /// Empty override, so the base Unselect never runs for this tab.
    /// </summary>
    public override void Unselect ()
    {
    }

    public void SetInformation (SDataRecipe recipe)
    {
        SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find (recipe.ResultIndex);
        target_icon.SpriteName = item.IconName;
        // Item recipes are named by their result item's index, other recipes by the recipe's own
        // index.
        if (recipe.ResultType == RecipeType.Item)
            target_name.Text = Util.LocalizedNameString (item.Index.ToString ());
        else
            target_name.Text = Util.LocalizedNameString (recipe.Index.ToString ());

        // Owned count by category: weapons by group then subgroup, armor by type and group,
        // expendables by index; accessories and RIDE_WINGS show a dash, and other categories keep
        // the previous text.
        switch (item.Category) {
        case ItemCategory.Weapon:
            string consum_str = Util.LocalizedContentsString ("COUNT");
            target_own.Text = string.Format (consum_str, Player.Instance.InvenMgr.GetOwnItemsBySubGroup (Player.Instance.InvenMgr.GetOwnItemsByGroup ( item.Group ), item.SubGroup ).Count);
            break;
        case ItemCategory.Armor:
            string equipped_str = Util.LocalizedContentsString ("COUNT");
            target_own.Text = string.Format (equipped_str, Player.Instance.InvenMgr.GetOwnItemsByGroup (item.Type, item.Group).Count);
            break;
        case ItemCategory.Accessory:
            target_own.Text = "-";
            break;
        case ItemCategory.Expendable:
            if(item.Type == ItemType.RIDE_WINGS) {
                target_own.Text = "-";
            } else {
                string wearable_str = Util.LocalizedContentsString ("COUNT");
                target_own.Text = string.Format (wearable_str, Player.Instance.InvenMgr.GetOwnItemsByIndex (item.Index).Count);
            }
            break;
        }

        price.Text = Util.ConvertNumberForm (recipe.Price);
        // Price is met when Gold is at least the price, e.g. price 500 with 500 gold shows white.
        if (recipe.Price <= Player.Instance.Gold) {
            price.Color = Color.white;
        } else {
            price.Color = Color.red;
        }

        level.Text = recipe.MakeNeedLevel.ToString ();
        if (recipe.MakeNeedLevel <= Player.Instance.Level) {
            level.Color = Color.white;
        } else {
            level.Color = Color.red;
        }

        if (recipe.QuestIndex != 0) {
            Dictionary<int, int> episodes_clear = null;
            int clear_stage = 0;
            // The cleared stage of the recipe's quest comes from the saved CLEARQUEST dictionary;
            // with no saved data or no entry it stays 0, so any QuestLevel above 0 shows red.
            if (SaveDataMgr.LoadUserDictionaryData ("?tag=CLEARQUEST", out episodes_clear)) {
                episodes_clear.TryGetValue (recipe.QuestIndex, out clear_stage);
            }
            if (recipe.QuestLevel <= clear_stage) {
                quest.Color = Color.white;
            } else {
                quest.Color = Color.red;
            }
            // The quest's localized name is used as a format string for the required level.
            quest.Text = string.Format (Util.LocalizedNameString (recipe.QuestIndex.ToString ()), recipe.QuestLevel);
        } else {
            quest.Text = "-";
        }

        if (recipe.AchievementIndex != 0) {
            AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
            // With no achievement manager the achievement label is left as it was.
            if (achievement_mgr != null) {
                List<Achievement> achievement_list = achievement_mgr.GetEndAchievements ();
                bool have = false;
                // The first finished achievement with the recipe's index decides; its Grade must
                // be at least the required grade.
                for (int i = 0, max = achievement_list.Count; i < max; ++i) {
                    Achievement achievement = achievement_list [i] as Achievement;

                    if (recipe.AchievementIndex == achievement.Index) {
                        if (achievement.Grade >= recipe.AchievementGrade) {
                            have = true;
                        }
                        break;
                    }
                }

                if (have) {
                    this.achievement.Color = Color.white;
                } else {
                    this.achievement.Color = Color.red;
                }

                // The name key is index, underscore, grade minus one, e.g. index 12 and grade 3
                // give "12_2".
                this.achievement.Text = Util.LocalizedNameString (string.Concat (recipe.AchievementIndex, '_', recipe.AchievementGrade - 1));
            }
        } else {
            this.achievement.Text = "-";
        }

        // Runs materials.Length times and indexes recipe.Materials with the same i, so the recipe
        // needs at least that many entries; an entry with Index 0 hides its slot.
        for (int i = 0; i < materials.Length; ++i) {
            if (recipe.Materials [i].Index != 0) {
                materials [i].IsVisible = true;
                dfSprite material_icon = materials [i].GetComponentInChildren<dfSprite> ();

                SDataRecipe.Material material = recipe.Materials [i];

                SecureSDataItem material_item = SystemDataMgr.Instance.ItemMgr.Find (material.Index);
                material_icon.SpriteName = material_item.IconName;
                material_icon.Tooltip = material.Index.ToString ();

                foreach (dfLabel material_label in materials [i].GetComponentsInChildren<dfLabel> ()) {
                    // Only child labels named Name and Count are filled.
                    switch (material_label.name) {
                        case "Name":
                            material_label.Text = Util.LocalizedNameString (material.Index.ToString ());
                            break;
                        case "Count":
                            int own_count = Player.Instance.InvenMgr.GetOwnItemCount (material.Index);
                            // Shown as owned / needed, e.g. 3 / 5, in red while owned is below
                            // needed.
                            material_label.Text = Util.AppendString (own_count, " / ", material.Value);
                            if (own_count < material.Value) {
                                material_label.Color = Color.red;
                            } else {
                                material_label.Color = Color.white;
                            }
                            break;
                    }
                }
            } else {
                materials [i].IsVisible = false;
            }
        }
    }
}
