/*
 * Fills a camp character-info tab with a friend's stats instead of the local player's. Wake finds
 * the scene's FriendsSection, and Select has it refresh before the base selection runs.
 * SetInformation then reads that section's Friend record: it builds an ability from the worn
 * items, picks level data by experience total, and takes the first worn weapon. It writes each
 * label in values by matching the label's name to a stat, and shows "-" for fields a friend does
 * not expose.
 */
using BMNet;
using Com.Noodle.Service.Api.GameJson;
using dfScriptLite;
using System;

public class FriendCharacterInfoTabControl : CharacterInfoTabControl
{
    /// <summary>
    /// Every value shown comes from this section's Friend, so Wake must run before Select or
    /// SetInformation.
    /// </summary>
    private FriendsSection friends;

    public override void Wake()
    {
        // Unity returns the first active FriendsSection in the scene, or null when there is none.
        friends = FindObjectOfType<FriendsSection>();

        base.Wake();
    }

    public override void Select()
    {
        // The friend section is refreshed before the base selection logic runs.
        friends.SetInformation();

        base.Select();
    }

    public override void SetInformation()
    {
        // The ability combines all worn items, while the level data is the entry matching the
        // friend's total experience.
        SecureAbility ability = AbilityCalculator.GetAbility(friends.Friend.wear_item);
        SecureSDataPlayer data = SystemDataMgr.Instance.PlayerMgr.FindByExp(friends.Friend.character_exp);

        WearItemData weaponInfo = null;
        // Scans worn items in list order and keeps the first one whose item data has the Weapon
        // category; any later weapons are ignored.
        for (int i = friends.Friend.wear_item.Count, j = 0; j < i; j++)
        {
            WearItemData value = friends.Friend.wear_item[j];
            SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(value.item_index);
            if (item.Category == ItemCategory.Weapon)
            {
                weaponInfo = value;
                break;
            }
        }

        // The kept weapon's item data supplies the element and abnormal types for the two labels
        // below.
        SecureSDataItem weapon = SystemDataMgr.Instance.ItemMgr.Find(weaponInfo.item_index);
        for (int i = values.Length, j = 0; j < i; j++)
        {
            dfLabel value = values[j];
            // Labels are matched by their object name, and a label whose name has no case keeps
            // its current text.
            switch (value.name)
            {
                case "Name":
                    value.Text = friends.Friend.character_name;
                    break;
                case "LevelValue":
                    value.Text = data.Level.ToString();
                    break;
                case "ExpValue":
                    // Shows the experience still needed to level up. For example, with End_Exp 999
                    // and character_exp 950, the result is 999 + 1 - 950 = 50. At the maximum
                    // level it shows 0.
                    if(data.Level < Define.MaxPlayerLv)
                        value.Text = Util.ConvertNumberForm(data.End_Exp + 1 - friends.Friend.character_exp);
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
                    string rank = Util.LocalizedContentsString("RANK");
                    // The localized rank format receives the rank number, and the converted rank
                    // points follow in parentheses.
                    value.Text = Util.AppendString(string.Format(rank, friends.Friend.rank), " (", Util.ConvertNumberForm(friends.Friend.rank_point), ')');
                    break;
                case "FaithValue":
                    value.Text = "-";
                    break;
                case "BoneValue":
                    value.Text = "-";
                    break;

                case "HPValue":
                    value.Text = Util.ConvertNumberForm(AbilityCalculator.GetMaxHP(data, ability));
                    break;
                case "STValue":
                    value.Text = Util.ConvertNumberForm(AbilityCalculator.GetMaxST(data, ability));
                    break;

                case "AttackValue":
                    value.Text = Util.ConvertNumberForm(AbilityCalculator.GetAttackPower(ability));
                    break;
                case "ElementValue":
                    ElementType element = weapon.Lookup.ElementType;
                    // An element of None shows "-". Otherwise the label shows the localized
                    // element name, a space, and the element power taken from the ability.
                    if (element == ElementType.None)
                        value.Text = "-";
                    else
                        value.Text = Util.AppendString(Util.LocalizedNameString(element.ToString()), ' ', Util.ConvertNumberForm(AbilityCalculator.GetElementPower(element, ability)));
                    break;
                case "AbnormalValue":
                    AbnormalType abnormal = weapon.Lookup.AbnormalType;
                    if (abnormal == AbnormalType.None)
                        value.Text = "-";
                    else
                        value.Text = Util.AppendString(Util.LocalizedNameString(abnormal.ToString()), ' ', Util.ConvertNumberForm(AbilityCalculator.GetAbnormalPower(abnormal, ability)));
                    break;
                case "CriticalValue":
                    // The rate passes through ReviseFloatError with 2 and gets a '%' suffix, and
                    // the four resist labels below follow the same pattern.
                    value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetCriticalRate(ability), 2), '%');
                    break;

                case "DefenseValue":
                    value.Text = Util.ConvertNumberForm(AbilityCalculator.GetDefensePower(ability));
                    break;
                case "FireResistValue":
                    value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Fire, ability), 2), '%');
                    break;
                case "WindResistValue":
                    value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Wind, ability), 2), '%');
                    break;
                case "ElectronicResistValue":
                    value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Electronic, ability), 2), '%');
                    break;
                case "DarknessResistValue":
                    value.Text = Util.AppendString(Util.ReviseFloatError(AbilityCalculator.GetResist(ElementType.Darkness, ability), 2), '%');
                    break;
            }
        }
    }
}
