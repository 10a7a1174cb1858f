/*
 * Fills the character information tab with the stats of the user held by the BloodPact found
 * during Init. Select first calls the BloodPact's SetInformation and then the base Select. This
 * class's SetInformation reads pact.User, totals the worn items' abilities, finds the level row
 * from the user's experience, and picks the first worn weapon. It then sets each label in the
 * inherited values array by matching on the label's name. Gold, gem, faith and bone always show a
 * dash, and the combat figures come from AbilityCalculator.
 */
using System;
using BM;
using BMNet;

public class UserCharacterInfoTabControl : CharacterInfoTabControl
{
    private BloodPact pact;

    public override void Init()
    {
        // Because of the null check, later Init calls do not search the scene again once pact is
        // set.
        if (pact == null)
            pact = UnityEngine.Object.FindObjectOfType<BloodPact>();

        base.Init();
    }

    public override void Select()
    {
        // pact has to be set by Init before this runs, and the BloodPact's own SetInformation is
        // called before the base Select.
        pact.SetInformation();
        base.Select();
    }

    public override void SetInformation()
    {
        // The summed ability of every worn item feeds all of the computed stat labels below.
        SecureAbility total = AbilityCalculator.GetAbility(pact.User.wear_item);
        SecureSDataPlayer player = SystemDataMgr.Instance.PlayerMgr.FindByExp(pact.User.character_exp);
        WearItemData element = null;

        // Only the first worn item whose category is Weapon is kept. The lookup on
        // element.item_index after the loop relies on such an item being present.
        for (int i = 0, max = pact.User.wear_item.Count; i < max; ++i)
        {
            WearItemData wear = pact.User.wear_item[i];
            SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(wear.item_index);

            if (data.Category == ItemCategory.Weapon)
            {
                element = wear;
                break;
            }
        }
        SecureSDataItem weapon = SystemDataMgr.Instance.ItemMgr.Find(element.item_index);

        for (int i = 0, max = values.Length; i < max; ++i)
        {
            dfLabel value = values[i];
            // Labels whose names match no case are left unchanged.
            switch (value.name)
            {
            case "Name":
                value.Text = pact.User.character_name;
                break;
            case "LevelValue":
                value.Text = player.Level.ToString();
                break;
            case "ExpValue":
                // Below the maximum level this shows End_Exp + 1 minus current experience, so 450
                // experience with End_Exp 499 shows 50. At the maximum level it shows 0.
                if (player.Level < Define.MaxPlayerLv)
                    value.Text = Util.ConvertNumberForm(player.End_Exp + 1 - pact.User.character_exp);
                else
                    value.Text = "0";
                break;
            case "GoldValue":
                value.Text = "-";
                break;
            case "GemValue":
                value.Text = "-";
                break;
            case "SalvationValue":
                string text = Util.LocalizedContentsString("RANK");
                // The rank goes into the localized RANK format string, and the converted rank
                // points are appended in parentheses.
                value.Text = Util.AppendString(string.Format(text, pact.User.rank), " (", Util.ConvertNumberForm(pact.User.rank_point), ')');
                break;
            case "FaithValue":
                value.Text = "-";
                break;
            case "BoneValue":
                value.Text = "-";
                break;
            case "HPValue":
                value.Text = Util.ConvertNumberForm(AbilityCalculator.GetMaxHP(player, total));
                break;
            case "STValue":
                value.Text = Util.ConvertNumberForm(AbilityCalculator.GetMaxST(player, total));
                break;
            case "AttackValue":
                value.Text = Util.ConvertNumberForm(AbilityCalculator.GetAttackPower(total));
                break;
            case "ElementValue":
                ElementType element_type = weapon.Lookup.ElementType;
                // The element type is read from the weapon only, while its power comes from the
                // total of all worn items. None gives a dash.
                if (element_type == ElementType.None)
                    value.Text = "-";
                else
                    value.Text = Util.AppendString(Util.LocalizedNameString(element_type.ToString()), ' ', Util.ConvertNumberForm(AbilityCalculator.GetElementPower(element_type, total)));
                break;
            case "AbnormalValue":
                // The abnormal type is likewise read from the weapon, and its power from the
                // total, with a dash for None.
                AbnormalType abnormal_type = weapon.Lookup.AbnormalType;
                if (abnormal_type == AbnormalType.None)
                    value.Text = "-";
                else
                    value.Text = Util.AppendString(Util.LocalizedNameString(abnormal_type.ToString()), ' ', Util.ConvertNumberForm(AbilityCalculator.GetAbnormalPower(abnormal_type, total)));
                break;
            case "CriticalValue":
                // The critical rate and the resists are passed through ReviseFloatError with 2 and
                // then suffixed with a percent sign.
                value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetCriticalRate(total), 2), '%');
                break;
            case "DefenseValue":
                value.Text = Util.ConvertNumberForm(AbilityCalculator.GetDefensePower(total));
                break;
            case "FireResistValue":
                // Each resist label passes its own element type to GetResist, together with the
                // same total.
                value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Fire, total), 2), '%');
                break;
            case "WindResistValue":
                value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Wind, total), 2), '%');
                break;
            case "ElectronicResistValue":
                value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Electronic, total), 2), '%');
                break;
            case "DarknessResistValue":
                value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Darkness, total), 2), '%');
                break;
            }
        }
    }
}
