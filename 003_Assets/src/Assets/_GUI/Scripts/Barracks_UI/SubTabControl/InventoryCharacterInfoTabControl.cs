/*
 * Previews how the character's stats would change if the given inventory item were equipped.
 * SetInformation builds a hypothetical loadout from that item plus the equipped items it does not
 * replace, then computes that loadout's ability. It compares the result with the player's current
 * ability. Each label in values is filled according to its name with the new value and, where it
 * differs, the difference in parentheses. Rising stats turn green with a plus sign, falling ones
 * red, and all others white.
 */
using UnityEngine;
using BMNet;
using System.Collections.Generic;

public class InventoryCharacterInfoTabControl : PlayerCharacterInfoTabControl
{
	private Barracks barracks;

	public override void Wake()
	{
		barracks = GameObject.FindObjectOfType<Barracks>();

		base.Wake();
	}
	public override void Select()
	{
		base.Select();
		barracks.SetInformation();
	}
	public override void SetInformation<T>(T item)
	{

		// The player's current ability is the baseline that every difference below is measured
		// against.
		SecureAbility player_ability;
		Player.Instance.GetAbility(out player_ability);
		
		// The item passed in is the candidate being equipped and is the first entry of the
		// hypothetical loadout.
		InventoryData equiped_item = item as InventoryData;
		SecureSDataItem equiped_item_data = SystemDataMgr.Instance.ItemMgr.Find(equiped_item.item_index);

		List<InventoryData> equipped_items = new List<InventoryData>();
		equipped_items.Add(equiped_item);
		List<InventoryData> player_inven = Player.Instance.InvenMgr.GetEquippedItems();
		for(int i = 0, player_inven_count = player_inven.Count; i < player_inven_count; ++i)
		{
			InventoryData temp = player_inven[i];
			SecureSDataItem temp_data = SystemDataMgr.Instance.ItemMgr.Find(temp.item_index);

			// For an Equipment-category candidate, every equipped Weapon, Upper, Head or Tail item
			// is left out; for any other category, only equipped items of the candidate's own type
			// are left out, e.g. a candidate Head replaces the equipped Head.
			if(equiped_item_data.Category == ItemCategory.Equipment)
			{
				switch(temp_data.Type)
				{
				case ItemType.Weapon:
				case ItemType.Upper:
				case ItemType.Head:
				case ItemType.Tail:
					continue;
				}
			}
			else
			{
				if(equiped_item_data.Type == temp_data.Type)
					continue;
			}

			equipped_items.Add(temp);
		}

		// Ability of the hypothetical loadout, compared with player_ability for each stat below.
		SecureAbility equiped_ability = AbilityCalculator.GetAbility(equipped_items);

		SecureSDataPlayer playerSdata = Player.Instance.GetPlayerData();

		// Each entry of values is cast to dfLabel and matched by its object name; a label whose
		// name matches no case keeps its text and only has its colour reset to white.
		for(int i = 0; i < values.Length; ++i )
		{
			dfLabel item_label = values[i] as dfLabel;
			Color text_color = Color.white;
			// Reset for each label, so only the stat cases that assign it affect the colouring;
			// text-only entries such as Name or GoldValue always end up white.
			float difference = 0.0f;
			switch(item_label.name)
			{
			case "Name":
				item_label.Text = Player.Instance.Name;
				break;
			case "LevelValue":
				item_label.Text = Player.Instance.Level.ToString();
				break;
			case "ExpValue":
				// Experience still needed for the next level is End_Exp + 1 - EXP, e.g. End_Exp
				// 999 and EXP 950 give 50; once the player data's level reaches Define.MaxPlayerLv
				// it shows 0.
				if((int)playerSdata.Level < Define.MaxPlayerLv)
					item_label.Text = Util.ConvertNumberForm((int)playerSdata.End_Exp + 1 - Player.Instance.EXP);
				else
					item_label.Text = "0";
				break;
			case "GoldValue":
				item_label.Text = Util.ConvertNumberForm(Player.Instance.Gold);
				break;
			case "GemValue":
				item_label.Text = Util.ConvertNumberForm(Player.Instance.Gem);
				break;
			case "SalvationValue":
				string rank_text = Util.LocalizedContentsString("RANK");
				// The localised RANK text is a format string filled with the rank, followed by the
				// rank points in parentheses; difference stays zero here, so no plus sign is
				// added.
				item_label.Text = Util.AppendString(string.Format(rank_text, Player.Instance.Rank), " (", Util.ConvertNumberForm(Player.Instance.RankPoint), ')');
				break;
			case "FaithValue":
				item_label.Text = "-";
				break;
			case "BoneValue":
				item_label.Text = Util.ConvertNumberForm(Player.Instance.Bone);
				break;
			case "HPValue":
				{
					// Both max HP values use the same player data, so only the abilities differ;
					// e.g. 1200 now and 1350 with the candidate gives "1350 (150)", which later
					// becomes "1350 (+150)".
					float HP = AbilityCalculator.GetMaxHP(playerSdata, player_ability);
					float new_HP = AbilityCalculator.GetMaxHP(playerSdata, equiped_ability);
					difference = new_HP - HP;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ConvertNumberForm(new_HP), " (", Util.ConvertNumberForm(difference), ')');
					else
						item_label.Text = Util.ConvertNumberForm(new_HP);
				}
				break;
			case "STValue":
				{
					float ST = AbilityCalculator.GetMaxST(playerSdata, player_ability);
					float new_ST = AbilityCalculator.GetMaxST(playerSdata, equiped_ability);
					difference = new_ST - ST;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ConvertNumberForm(new_ST), " (", Util.ConvertNumberForm(difference), ')');
					else
						item_label.Text = Util.ConvertNumberForm(new_ST);
				}
				break;
			case "AttackValue":
				{
					float current_attack = AbilityCalculator.GetAttackPower(player_ability);
					float new_attack = AbilityCalculator.GetAttackPower(equiped_ability);
					difference = new_attack - current_attack;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ConvertNumberForm(new_attack), " (", Util.ConvertNumberForm(difference), ')');
					else
						item_label.Text = Util.ConvertNumberForm(new_attack);
				}
				break;
			case "ElementValue":
			{
				// The element is compared against the element of the currently equipped weapon.
				InventoryData weapon = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
				SecureSDataItem weapon_data = SystemDataMgr.Instance.ItemMgr.Find(weapon.item_index);
				ElementType current_element = weapon_data.Lookup.ElementType;

				// Only a Weapon-category candidate, or an Upper, Head or Tail candidate, can
				// change the shown element; any other candidate leaves the weapon's current
				// element and power displayed.
				if(equiped_item_data.Category == ItemCategory.Weapon || equiped_item_data.Type == ItemType.Upper || equiped_item_data.Type == ItemType.Head || equiped_item_data.Type == ItemType.Tail)
				{
					SecureSDataItem new_item_data = SystemDataMgr.Instance.ItemMgr.Find(equiped_item.item_index);
					ElementType item_ele = new_item_data.Lookup.ElementType;
					// A candidate without an element shows "-" even when the current weapon has
					// one.
					if(item_ele == ElementType.None)
					{
						item_label.Text = "-";
					}
					else if(item_ele == current_element)
					{
						// Same element: the label shows the loadout's power for it and the change
						// from the current power.
						float power = AbilityCalculator.GetElementPower(current_element, player_ability);
						float col_power = AbilityCalculator.GetElementPower(item_ele, equiped_ability);
						difference = col_power - power;

						if(difference != 0.0f)
							item_label.Text = Util.AppendString(Util.LocalizedNameString(item_ele.ToString()), ' ', Util.ConvertNumberForm(col_power), " (", Util.ConvertNumberForm(difference), ')');
						else
							item_label.Text = Util.AppendString(Util.LocalizedNameString(item_ele.ToString()), ' ', Util.ConvertNumberForm(col_power));
					}
					else
					{
						// Different element: the power is shown inside colour markup with no
						// difference, so difference stays zero and the label colour is white.
						float col_power = AbilityCalculator.GetElementPower(item_ele, equiped_ability);
						item_label.Text = Util.AppendString("[color #FFDD00]", Util.LocalizedNameString(item_ele.ToString()) , ' ', Util.ConvertNumberForm(col_power), "[color]");
					}
				}
				else
				{
					if(current_element == ElementType.None)
					{
						item_label.Text = "-";
					}
					else
					{
						float power = AbilityCalculator.GetElementPower(current_element, player_ability);
						item_label.Text = Util.AppendString(Util.LocalizedNameString(current_element.ToString()), ' ', Util.ConvertNumberForm(power));
					}
				}
				break;
			}
			case "AbnormalValue":
				{
					// Follows the same rules as ElementValue, using the weapon's and the
					// candidate's abnormal type instead.
					InventoryData weapon = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
					SecureSDataItem weapon_data = SystemDataMgr.Instance.ItemMgr.Find(weapon.item_index);
					AbnormalType current_abnormal = weapon_data.Lookup.AbnormalType;
					
					if(equiped_item_data.Category == ItemCategory.Weapon || equiped_item_data.Type == ItemType.Upper || equiped_item_data.Type == ItemType.Head || equiped_item_data.Type == ItemType.Tail)
					{
						SecureSDataItem new_item_data = SystemDataMgr.Instance.ItemMgr.Find(equiped_item.item_index);
						AbnormalType item_abn = new_item_data.Lookup.AbnormalType;
						if(item_abn == AbnormalType.None)
							item_label.Text = "-";
						else if(item_abn == current_abnormal)
						{
							float power = AbilityCalculator.GetAbnormalPower(current_abnormal, player_ability);
							float col_power = AbilityCalculator.GetAbnormalPower(item_abn, equiped_ability);
							difference = col_power - power;
							
							if(difference != 0.0f)
								item_label.Text = Util.AppendString(Util.LocalizedNameString(item_abn.ToString()), ' ', Util.ConvertNumberForm(col_power), " (", Util.ConvertNumberForm(difference), ')');
							else
								item_label.Text = Util.AppendString(Util.LocalizedNameString(item_abn.ToString()), ' ', Util.ConvertNumberForm(col_power));
						}
						else
						{
							float col_power = AbilityCalculator.GetAbnormalPower(item_abn, equiped_ability);
							item_label.Text = Util.AppendString("[color #FFDD00]", Util.LocalizedNameString(item_abn.ToString()) , ' ', Util.ConvertNumberForm(col_power), "[color]");
						}
					}
					else
					{
						if(current_abnormal == AbnormalType.None)
							item_label.Text = "-";
						else
						{
							float power = AbilityCalculator.GetAbnormalPower(current_abnormal, player_ability);
							item_label.Text = Util.AppendString(Util.LocalizedNameString(current_abnormal.ToString()), ' ', Util.ConvertNumberForm(power));
						}
					}
				}
				break;
			case "CriticalValue":
				{
					// The value and the difference both go through ReviseFloatError with 2 and are
					// shown as percentages.
					float current_critical = AbilityCalculator.GetCriticalRate(player_ability);
					float new_critical = AbilityCalculator.GetCriticalRate(equiped_ability);
					difference = new_critical - current_critical;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_critical, 2), "% (", Util.ReviseFloatError(difference, 2), "%)");
					else
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_critical, 2), '%');
				}
				break;
			case "DefenseValue":
				{
					float current_defense = AbilityCalculator.GetDefensePower(player_ability);
					float new_defense = AbilityCalculator.GetDefensePower(equiped_ability);
					difference = new_defense - current_defense;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ConvertNumberForm(new_defense), " (", Util.ConvertNumberForm(difference), ')');
					else
						item_label.Text = Util.ConvertNumberForm(new_defense);
				}
				break;
			case "FireResistValue":
				{
					// Each resistance case queries one ElementType with both abilities and uses
					// the same percentage format as CriticalValue.
					float current_resist_fire = AbilityCalculator.GetResist(ElementType.Fire, player_ability);
					float new_resist_fire = AbilityCalculator.GetResist(ElementType.Fire, equiped_ability);
					difference = new_resist_fire - current_resist_fire;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_fire, 2), "% (", Util.ReviseFloatError(difference, 2), "%)");
					else
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_fire, 2), '%');
				}
				break;
			case "WindResistValue":
				{
					float current_resist_wind = AbilityCalculator.GetResist(ElementType.Wind, player_ability);
					float new_resist_wind = AbilityCalculator.GetResist(ElementType.Wind, equiped_ability);
					difference = new_resist_wind - current_resist_wind;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_wind, 2), "% (", Util.ReviseFloatError(difference, 2), "%)");
					else
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_wind, 2), '%');
				}
				break;
			case "ElectronicResistValue":
				{
					float current_resist_electronic = AbilityCalculator.GetResist(ElementType.Electronic, player_ability);
					float new_resist_electronic = AbilityCalculator.GetResist(ElementType.Electronic, equiped_ability);
					difference = new_resist_electronic - current_resist_electronic;

					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_electronic, 2), "% (", Util.ReviseFloatError(difference, 2), "%)");
					else
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_electronic, 2), '%');
				}
				break;
			case "DarknessResistValue":
				{
					float current_resist_darkness = AbilityCalculator.GetResist(ElementType.Darkness, player_ability);
					float new_resist_darkness = AbilityCalculator.GetResist(ElementType.Darkness, equiped_ability);
					difference = new_resist_darkness - current_resist_darkness;
					
					if(difference != 0.0f)
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_darkness, 2), "% (", Util.ReviseFloatError(difference, 2), "%)");
					else
						item_label.Text = Util.AppendString(Util.ReviseFloatError(new_resist_darkness, 2), '%');
				}
				break;
			}

			// Positive change turns the label green, and every "(" in the text gains a plus sign,
			// e.g. "(150)" becomes "(+150)".
			if(difference > 0.0f)
			{
				text_color = Color.green;
				item_label.Text = item_label.Text.Replace("(", "(+");
            }
            else if(difference < 0.0f)
            {
                // Negative change turns the label red; the text keeps whatever sign the formatted
                // difference carries.
                text_color = Color.red;
            }
            
            // The colour is assigned on every pass, so a label coloured by an earlier preview
            // returns to white when its difference is zero.
            item_label.Color = text_color;
		}
	}
}
