/*
 * Fills a character-info tab's labels with the local player's stats, choosing each label's text by
 * the label's GameObject name. SetInformation reads the player's ability block and level data
 * once, then walks the inherited values array. For each label it resets the colour and switches on
 * the name, and labels whose names match no case keep their old text. Derived combat numbers all
 * come from AbilityCalculator using the same ability and data, and subclasses supply their own
 * generic overload for showing an item.
 */
using UnityEngine;
using BMNet;

public abstract class PlayerCharacterInfoTabControl : CharacterInfoTabControl
{
    /// <summary>
    /// Generic overload that each subclass must implement for showing one item; nothing in this
    /// class calls it.
    /// </summary>
    public abstract void SetInformation<T> (T item);

    public override void SetInformation ()
    {
        // Filled once through the out parameter and shared by every AbilityCalculator call in the
        // loop below.
        SecureAbility ability;
        Player.Instance.GetAbility (out ability);

        SecureSDataPlayer data = Player.Instance.GetPlayerData ();

        for (int i = 0, max = values.Length; i < max; ++i) {
            dfLabel label = values[i];
            // Every label is set back to white first, so a colour left by an earlier call is
            // cleared even for labels no case matches.
            label.Color = Color.white;

            switch (label.name) {
            case "Name":
                label.Text = Player.Instance.Name;
                break;
            case "LevelValue":
                label.Text = Player.Instance.Level.ToString ();
                break;
            case "ExpValue":
                // Remaining experience is End_Exp + 1 - EXP, e.g. End_Exp 99 and EXP 40 show 60;
                // at Define.MaxPlayerLv or above the label shows 0.
                if (data.Level < Define.MaxPlayerLv)
                    label.Text = Util.ConvertNumberForm (data.End_Exp + 1 - Player.Instance.EXP);
                else
                    label.Text = "0";
                break;
            case "GoldValue":
                label.Text = Util.ConvertNumberForm (Player.Instance.Gold);
                break;
            case "GemValue":
                label.Text = Util.ConvertNumberForm (Player.Instance.Gem);
                break;
            case "SalvationValue":
                string rank_str = Util.LocalizedContentsString ("RANK");
                // The localized RANK string is used as a format string for the rank, followed by
                // the rank points in parentheses.
                label.Text = Util.AppendString (string.Format (rank_str, Player.Instance.Rank), " (", Util.ConvertNumberForm (Player.Instance.RankPoint), ')');
                break;
            case "FaithValue":
                // This stat always shows a dash.
                label.Text = "-";
                break;
            case "BoneValue":
                label.Text = Util.ConvertNumberForm (Player.Instance.Bone);
                break;
            case "HPValue":
                label.Text = Util.ConvertNumberForm (AbilityCalculator.GetMaxHP (data, ability));
                break;
            case "STValue":
                label.Text = Util.ConvertNumberForm (AbilityCalculator.GetMaxST (data, ability));
                break;
            case "AttackValue":
                label.Text = Util.ConvertNumberForm (AbilityCalculator.GetAttackPower (ability));
                break;
            case "ElementValue":
                // The element comes from the item data of the equipped weapon; None shows a dash,
                // otherwise the localized element name, a space and its power.
                InventoryData elemItem = Player.Instance.InvenMgr.GetEquippedItem (EquipSlot.Weapons);
                SecureSDataItem elemSdataItem = SystemDataMgr.Instance.ItemMgr.Find (elemItem.item_index);
                ElementType element = elemSdataItem.Lookup.ElementType;
                if (element == ElementType.None) {
                    label.Text = "-";
                } else {
                    label.Text = Util.AppendString (Util.LocalizedNameString (element.ToString ()), ' ', Util.ConvertNumberForm (AbilityCalculator.GetElementPower (element, ability)));
                }
                break;
            case "AbnormalValue":
                InventoryData abnormalItem = Player.Instance.InvenMgr.GetEquippedItem (EquipSlot.Weapons);
                SecureSDataItem abnormalSdataItem = SystemDataMgr.Instance.ItemMgr.Find (abnormalItem.item_index);
                // Same lookup as the element case, but reading the weapon's AbnormalType.
                AbnormalType abnormal = abnormalSdataItem.Lookup.AbnormalType;
                if (abnormal == AbnormalType.None) {
                    label.Text = "-";
                } else {
                    label.Text = Util.AppendString (Util.LocalizedNameString (abnormal.ToString ()), ' ', Util.ConvertNumberForm (AbilityCalculator.GetAbnormalPower (abnormal, ability)));
                }
                break;
            case "CriticalValue":
                // The rate is passed through Util.ReviseFloatError with 2 before the percent sign
                // is appended.
                label.Text = Util.AppendString (Util.ReviseFloatError (AbilityCalculator.GetCriticalRate (ability), 2), '%');
                break;
            case "DefenseValue":
                label.Text = Util.ConvertNumberForm (AbilityCalculator.GetDefensePower (ability));
                break;
            case "FireResistValue":
                // The four resist cases differ only in the ElementType passed and share the same
                // percent formatting.
                label.Text = Util.AppendString (Util.ReviseFloatError (AbilityCalculator.GetResist (ElementType.Fire, ability), 2), '%');
                break;
            case "WindResistValue":
                label.Text = Util.AppendString (Util.ReviseFloatError (AbilityCalculator.GetResist (ElementType.Wind, ability), 2), '%');
                break;
            case "ElectronicResistValue":
                label.Text = Util.AppendString (Util.ReviseFloatError (AbilityCalculator.GetResist (ElementType.Electronic, ability), 2), '%');
                break;
            case "DarknessResistValue":
                label.Text = Util.AppendString (Util.ReviseFloatError (AbilityCalculator.GetResist (ElementType.Darkness, ability), 2), '%');
                break;
            }
        }
    }
}
