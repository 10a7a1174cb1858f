/*
 * Previews the player's stats on the manufacture screen as if a chosen item were equipped.
 * SetInformation takes the current ability as the baseline. It then builds a hypothetical
 * equipment list from the candidate plus the equipped items the candidate would not displace, and
 * computes an "after" ability from that list. Each stat label is filled by its name with the after
 * value and the difference, and labels whose value changes are tinted green or red. Wake must run
 * before Select, because Select uses the Manufacture that Wake finds in the scene.
 */
using System.Collections.Generic;
using System;
using BMNet;
using UnityEngine;

public class ManufactureCharacterInfoTabControl : PlayerCharacterInfoTabControl
{
	private Manufacture manufacture;

	public override void Wake()
	{
		// Looked up once here and dereferenced by Select, so the scene must contain a Manufacture
		// when this tab wakes.
		manufacture = GameObject.FindObjectOfType<Manufacture>();
		base.Wake();
	}

	public override void Select()
	{
		base.Select();

		// Refreshes the shared Manufacture only after the base tab has finished its own selection.
		manufacture.SetInformation();
	}

	/// <summary>
	/// Expects item to be a SecureSDataItem; any other type leaves itemData null, and the first
	/// read of its Index throws.
	/// </summary>
	public override void SetInformation<T>(T item)
	{
		SecureAbility beforeAbility;
		// Snapshot of the ability with the current equipment, used as the baseline for every
		// difference below.
		Player.Instance.GetAbility(out beforeAbility);

		SecureSDataItem itemData = item as SecureSDataItem;

		// The candidate goes in first as a bare InventoryData carrying only its item index, so the
		// after ability counts it as equipped.
		List<InventoryData> items = new List<InventoryData>();
		InventoryData itemInven = new InventoryData();
		itemInven.item_index = itemData.Index;
		items.Add(itemInven);

		List<InventoryData> equippings = Player.Instance.InvenMgr.GetEquippedItems();
		for (int i = 0, count = equippings.Count; i < count; ++i)
		{
			InventoryData equipping = equippings[i];
			SecureSDataItem equippingItemData = SystemDataMgr.Instance.ItemMgr.Find(equipping.item_index);

			// 장비끼리 겹치는 걸 처리하지 않는다.
			if (itemData.Category == ItemCategory.Equipment)
			{
				// For an equipment candidate, every equipped Weapon, Upper, Head or Gloves piece
				// is dropped whatever the candidate's own type, and all other equipped items are
				// kept; e.g. previewing a head piece also leaves the equipped weapon out of the
				// after list.
				switch (equippingItemData.Type)
				{
					case ItemType.Weapon:
					case ItemType.Upper:
					case ItemType.Head:
					case ItemType.Gloves:
						break;

					default:
						items.Add(equipping);
						break;
				}
			}
			else
			{
				// 같은 계열을 장착하고 있으면, 장착 목록에서 배제한다.
				if (itemData.Type != equippingItemData.Type)
					items.Add(equipping);
			}
		}

		// After ability from the hypothetical list; each stat below compares it with
		// beforeAbility.
		SecureAbility afterAbility = AbilityCalculator.GetAbility(items);

		SecureSDataPlayer playerData = Player.Instance.GetPlayerData();

		// values are the labels supplied by the base tab, matched by GameObject name; a label
		// whose name is not listed keeps its text and only gets its color reset.
		for (int i = 0, count = values.Length; i < count; ++i)
		{
			dfLabel value = values[i];

			// color and diff restart for each label, so labels with no computed difference stay
			// white.
			Color color = Color.white;
			float diff = 0.0f;

			switch (value.name)
			{
				case "Name":
					value.Text = Player.Instance.Name;
					break;

				case "LevelValue":
					value.Text = Player.Instance.Level.ToString();
					break;

				case "ExpValue":
					// Experience still needed for the next level, e.g. End_Exp 999 and EXP 900
					// give 100; at the level cap the label shows 0.
					if (playerData.Level < Define.MaxPlayerLv)
						value.Text = Util.ConvertNumberForm(playerData.End_Exp + 1 - Player.Instance.EXP);
					else
						value.Text = "0";
					break;

				case "GoldValue":
					value.Text = Util.ConvertNumberForm(Player.Instance.Gold);
					break;

				case "GemValue":
					value.Text = Util.ConvertNumberForm(Player.Instance.Gem);
					break;

				case "SalvationValue":
					string text = Util.LocalizedContentsString("RANK");
					// The localized rank format is filled with the rank, and the rank points
					// follow in parentheses.
					value.Text = Util.AppendString(string.Format(text, Player.Instance.Rank), " (", Util.ConvertNumberForm(Player.Instance.RankPoint), ')');

					break;

				case "FaithValue":
					value.Text = "-";
					break;

				case "BoneValue":
					value.Text = Util.ConvertNumberForm(Player.Instance.Bone);
			
					break;

				case "HPValue":
				{
					// HP and ST also take the player's level data, while attack, critical and
					// defense come from the ability alone.
					float before = AbilityCalculator.GetMaxHP(playerData, beforeAbility);
					float after = AbilityCalculator.GetMaxHP(playerData, afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						// A nonzero change is appended in parentheses, e.g. 120 before and 150
						// after gives "150 (30)", which the end of the loop turns into a green
						// "150 (+30)".
						value.Text = Util.AppendString(Util.ConvertNumberForm(after), " (", Util.ConvertNumberForm(diff), ')');
					}
					else
					{
						value.Text = Util.ConvertNumberForm(after);
					}

					break;
				}
				case "STValue":
				{
					float before = AbilityCalculator.GetMaxST(playerData, beforeAbility);
					float after = AbilityCalculator.GetMaxST(playerData, afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ConvertNumberForm(after), " (", Util.ConvertNumberForm(diff), ')');
					}
					else
					{
						value.Text = Util.ConvertNumberForm(after);
					}

					break;
				}
				case "AttackValue":
				{
					float before = AbilityCalculator.GetAttackPower(beforeAbility);
					float after = AbilityCalculator.GetAttackPower(afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ConvertNumberForm(after), " (", Util.ConvertNumberForm(diff), ')');
					}
					else
					{
						value.Text = Util.ConvertNumberForm(after);
					}

					break;
				}
				case "ElementValue":
				{
					// The before element always comes from the equipped weapon's lookup data,
					// whatever the candidate's type.
					InventoryData weapon = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
					SecureSDataItem weaponItemData = SystemDataMgr.Instance.ItemMgr.Find(weapon.item_index);
					ElementType beforeElement = weaponItemData.Lookup.ElementType;

					// Only a Weapon, Upper, Head or Gloves candidate changes the shown element;
					// any other candidate shows the weapon's current element power without a
					// difference.
					switch (itemData.Type)
					{
						case ItemType.Weapon:
						case ItemType.Upper:
						case ItemType.Head:
						case ItemType.Gloves:
						{
							SecureSDataItem afterItemData = SystemDataMgr.Instance.ItemMgr.Find(itemData.Index);
							ElementType afterElement = afterItemData.Lookup.ElementType;

							// A candidate without an element shows a dash.
							if (afterElement == ElementType.None)
							{
								value.Text = "-";
							}
							else
							{
								// When the candidate has the weapon's element, the new power and
								// its change are shown. A different element has no comparable
								// baseline, so its power is wrapped in a color tag and diff stays
								// zero, which leaves the label white.
								if (afterElement == beforeElement)
								{
									float before = AbilityCalculator.GetElementPower(beforeElement, beforeAbility);
									float after = AbilityCalculator.GetElementPower(afterElement, afterAbility);

									diff = after - before;

									if (diff != 0.0f)
									{
										value.Text = Util.AppendString(Util.LocalizedNameString(afterElement.ToString()), ' ', Util.ConvertNumberForm(after), " (", Util.ConvertNumberForm(diff), ')');
									}
									else
									{
										value.Text = Util.AppendString(Util.LocalizedNameString(afterElement.ToString()), ' ', Util.ConvertNumberForm(after));
									}
								}
								else
								{
									float after = AbilityCalculator.GetElementPower(afterElement, afterAbility);
									value.Text = Util.AppendString("[color #FFDD00]", Util.LocalizedNameString(afterElement.ToString()), ' ', Util.ConvertNumberForm(after), "[color]");
								}
							}
							break;
						}

						default:
						{
							if (beforeElement == ElementType.None)
							{
								// A weapon with no element shows 0 here, not a dash.
								value.Text = "0";
							}
							else
							{
								float before = AbilityCalculator.GetElementPower(beforeElement, beforeAbility);
								value.Text = Util.AppendString(Util.LocalizedNameString(beforeElement.ToString()), ' ', Util.ConvertNumberForm(before));
							}
							break;
						}
					}

					break;
				}
				case "AbnormalValue":
				{
					InventoryData weapon = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
					SecureSDataItem weaponItemData = SystemDataMgr.Instance.ItemMgr.Find(weapon.item_index);
					// Follows the same rules as the element label, applied to the abnormal type of
					// the weapon and of the candidate.
					AbnormalType beforeAbnormalType = weaponItemData.Lookup.AbnormalType;

					switch (itemData.Type)
					{
						case ItemType.Weapon:
						case ItemType.Upper:
						case ItemType.Head:
						case ItemType.Gloves:
						{
							SecureSDataItem afterItemData = SystemDataMgr.Instance.ItemMgr.Find(itemData.Index);
							AbnormalType afterAbnormalType = afterItemData.Lookup.AbnormalType;

							if (afterAbnormalType == AbnormalType.None)
							{
								value.Text = "-";
							}
							else
							{
								if (afterAbnormalType == beforeAbnormalType)
								{
									float before = AbilityCalculator.GetAbnormalPower(beforeAbnormalType, beforeAbility);
									float after = AbilityCalculator.GetAbnormalPower(afterAbnormalType, afterAbility);

									diff = after - before;

									if (diff != 0.0f)
									{
										value.Text = Util.AppendString(Util.LocalizedNameString(afterAbnormalType.ToString()), ' ', Util.ConvertNumberForm(after), " (", Util.ConvertNumberForm(diff), ')');
									}
									else
									{
										value.Text = Util.AppendString(Util.LocalizedNameString(afterAbnormalType.ToString()), ' ', Util.ConvertNumberForm(after));
									}
								}
								else
								{
									float after = AbilityCalculator.GetAbnormalPower(afterAbnormalType, afterAbility);
									value.Text = Util.AppendString("[color #FFDD00]", Util.LocalizedNameString(afterAbnormalType.ToString()), ' ', Util.ConvertNumberForm(after), "[color]");
								}
							}
							break;
						}

						default:
						{
							if (beforeAbnormalType == AbnormalType.None)
							{
								value.Text = "0";
							}
							else
							{
								float before = AbilityCalculator.GetAbnormalPower(beforeAbnormalType, beforeAbility);
								value.Text = Util.AppendString(Util.LocalizedNameString(beforeAbnormalType.ToString()), ' ', Util.ConvertNumberForm(before));
							}
							break;
						}
					}

					break;
				}
				case "CriticalValue":
				{
					// Critical rate and resistances go through ReviseFloatError with 2 and are
					// shown as "after% (diff%)", or "after%" when unchanged.
					float before = AbilityCalculator.GetCriticalRate(beforeAbility);
					float after = AbilityCalculator.GetCriticalRate(afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), "% (", Util.ReviseFloatError(diff, 2), "%)");
					}
					else
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), '%');
					}
					break;
				}
				case "DefenseValue":
				{
					float before = AbilityCalculator.GetDefensePower(beforeAbility);
					float after = AbilityCalculator.GetDefensePower(afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ConvertNumberForm(after), " (", Util.ConvertNumberForm(diff), ')');
					}
					else
					{
						value.Text = Util.ConvertNumberForm(after);
					}

					break;
				}
				case "FireResistValue":
				{
					// Each resistance compares the same element's resist before and after.
					float before = AbilityCalculator.GetResist(ElementType.Fire, beforeAbility);
					float after = AbilityCalculator.GetResist(ElementType.Fire, afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), "% (", Util.ReviseFloatError(diff, 2), "%)");
					}
					else
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), '%');
					}

					break;
				}
				case "WindResistValue":
				{
					float before = AbilityCalculator.GetResist(ElementType.Wind, beforeAbility);
					float after = AbilityCalculator.GetResist(ElementType.Wind, afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), "% (", Util.ReviseFloatError(diff, 2), "%)");
					}
					else
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), '%');
					}
					break;
				}
				case "ElectronicResistValue":
				{
					float before = AbilityCalculator.GetResist(ElementType.Electronic, beforeAbility);
					float after = AbilityCalculator.GetResist(ElementType.Electronic, afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), "% (", Util.ReviseFloatError(diff, 2), "%)");
					}
					else
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), '%');
					}
					break;
				}
				case "DarknessResistValue":
				{
					float before = AbilityCalculator.GetResist(ElementType.Darkness, beforeAbility);
					float after = AbilityCalculator.GetResist(ElementType.Darkness, afterAbility);

					diff = after - before;

					if (diff != 0.0f)
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), "% (", Util.ReviseFloatError(diff, 2), "%)");
					}
					else
					{
						value.Text = Util.AppendString(Util.ReviseFloatError(after, 2), '%');
					}

					break;
				}
			}

			// Only a positive diff gets the plus sign: every "(" becomes "(+", so "150 (30)" reads
			// "150 (+30)". A negative diff keeps its text and turns the label red.
			if (diff > 0.0f)
			{
				color = Color.green;
				value.Text = value.Text.Replace("(", "(+");
			}
			else if (diff < 0.0f)
			{
				color = Color.red;
			}

			value.Color = color;
		}
	}
}
