/*
 * Fills a quest guide panel for one quest record: title, story and guide text, up to five target
 * monsters, up to five recommended skills scored against the player's equipped gear, and six
 * equipment slots. Each slot shows the equipped, best owned or manufacturable item. Init stores
 * the quest and redraws everything. The equip and manufacture buttons bind callbacks that send a
 * server request, and when the response arrives they call Init again with the stored quest, so the
 * panel refreshes in place. Clear hides the panel and unloads the monster icons Init loaded.
 * CreateQuest starts the stored quest on the server, records last-played data and switches to the
 * game.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class QuestGuide : MonoBehaviour 
{
	public dfPanel panel;
	public dfLabel questName;
	public dfLabel questStory;
	public dfLabel questGuide;
	public dfScrollPanel monsters;
	public dfScrollPanel skills;
	public dfScrollPanel items;
	public ManufactureConfirm confirm;
	public ManufactureReward reward;

	/// <summary>
	/// The quest last passed to Init, and null before that and after Clear. Clear treats null as
	/// nothing to unload, and the response callbacks reuse it to redraw.
	/// </summary>
	private SDataQuest quest = null;

	public void Init(SDataQuest quest)
	{
		this.quest = quest;

		panel.IsVisible = true;

		// The localized quest name is a format string whose placeholder receives the localized
		// level label, built from the key "QUESTLEVEL" joined with the quest level.
		string content = Util.LocalizedNameString(quest.Index.ToString());
		questName.Text = string.Format(content, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", quest.QuestLevel)));

		questStory.Text = Util.LocalizedContentsString(quest.Index.ToString());

		questGuide.Text = Util.LocalizedContentsString(Util.AppendString(quest.Index, '_', quest.QuestLevel));

		// Each child panel's ZOrder picks which of the five monster fields it shows. A ZOrder
		// above 4, or a field of 0, leaves index 0 and hides every child of that panel.
		for (int i = 0, cnt = monsters.Controls.Count;i < cnt;i++)
		{
			dfControl panel = monsters.Controls[i];

			int index = 0;
			switch (panel.ZOrder)
			{
				case 0: index = quest.Monster1; break;
				case 1: index = quest.Monster2; break;
				case 2: index = quest.Monster3; break;
				case 3: index = quest.Monster4; break;
				case 4: index = quest.Monster5; break;
			}

			for (int j = 0, len = panel.Controls.Count;j < len;j++)
			{
				dfControl control = panel.Controls[j];

				if (index == 0)
				{
					control.IsVisible = false;
				}
				else
				{
					control.IsVisible = true;

					// Children are told apart by exact runtime type, so a subclass of either type
					// matches neither branch.
					if (control.GetType() == typeof(dfTextureSprite))
					{
						dfTextureSprite icon = control as dfTextureSprite;
						SecureSDataMonster monster = SystemDataMgr.Instance.MonsterMgr.Find(index);
						// Clear unloads this same UI/Monster path for every nonzero monster field,
						// which keeps loads and unloads paired.
						icon.Texture = ResourcesMgr.LoadResource(Util.AppendString("UI/Monster/", monster.icon)) as Texture2D;
						icon.Tooltip = monster.Index.ToString();
					}
					else if (control.GetType() == typeof(dfLabel))
					{
						dfLabel name = control as dfLabel;

						name.Text = Util.LocalizedNameString(index.ToString());
					}
				}
			}
		}

		// Totals skill points per skill across all equipped items, since AbilityCalculator adds
		// into the shared dictionary passed by ref.
		Dictionary<SkillType, int> skill_point = new Dictionary<SkillType, int>();
		Player.Instance.InvenMgr.GetEquippedItems().ForEach((InventoryData item) =>
		{
			AbilityCalculator.GetSkillPoint(item, ref skill_point);
		});

		for (int i = 0, cnt = skills.Controls.Count;i < cnt;i++)
		{
			dfControl panel = skills.Controls[i];

			SkillType skill = SkillType.None;
			switch (panel.ZOrder)
			{
				case 0: skill = quest.RecommedSkill1; break;
				case 1: skill = quest.RecommedSkill2; break;
				case 2: skill = quest.RecommedSkill3; break;
				case 3: skill = quest.RecommedSkill4; break;
				case 4: skill = quest.RecommedSkill5; break;
			}

			if (skill == SkillType.None)
			{
				panel.IsVisible = false;
			}
			else
			{
				panel.IsVisible = true;

				int cnt_skill_point = 0;
				// TryGetValue leaves 0 when no equipped item grants the skill, so that skill falls
				// into the greyed case below.
				skill_point.TryGetValue(skill, out cnt_skill_point);

				for (int j = 0, len = panel.Controls.Count;j < len;j++)
				{
					dfControl control = panel.Controls[j];
				
					if (control.GetType() == typeof(dfSprite))
					{
						dfSprite sprite = control as dfSprite;

						sprite.SpriteName = skill.ToString();

						// Below 30 points the icon is grey and the tooltip is the bare skill name.
						// Otherwise the tooltip is the skill name with a tier appended: 30 to 59
						// gives 1, 60 to 99 gives 2, and 100 or more gives 3. For example, 75
						// points gives tier 2.
						if (cnt_skill_point < 30)
						{
							sprite.Color = new Color32(50, 50, 50, 255);
							sprite.Tooltip = skill.ToString();
						}
						else
						{
							sprite.Color = Color.white;

							if (cnt_skill_point >= 100)
							{
								sprite.Tooltip = Util.AppendString(skill, 3);
							}
							else if (cnt_skill_point >= 60)
							{
								sprite.Tooltip = Util.AppendString(skill, 2);
							}
							else if (cnt_skill_point >= 30)
							{
								sprite.Tooltip = Util.AppendString(skill, 1);
							}
						}
					}
					else if (control.GetType() == typeof(dfLabel))
					{
						dfLabel label = control as dfLabel;

						// Labels are matched by GameObject name, and labels with any other name
						// are left unchanged.
						switch (label.name)
						{
							case "Name": label.Text = Util.LocalizedNameString(skill.ToString()); break;
							case "Point": label.Text = cnt_skill_point.ToString(); break;
						}
					}
				}
			}
		}

		for (int i = 0, cnt = items.Controls.Count;i < cnt;i++)
		{
			dfControl panel = items.Controls[i];

			SecureSDataItem needItem = null;
			SecureSDataItem equippedItem = null;
			SecureSDataItem replaceItem = null;
			InventoryData replaceInven = null;

			// ZOrder 0 is the weapon slot and 1 to 5 are head, upper, lower, gloves and boots. The
			// weapon requirement is the quest's weapon group joined with the equipped weapon's
			// type, so it follows the weapon type already in use. The first FindByGroup result
			// stands for the required item.
			switch (panel.ZOrder)
			{
				case 0:
					equippedItem = SystemDataMgr.Instance.ItemMgr.Find(Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons).item_index);
					needItem = SystemDataMgr.Instance.ItemMgr.FindByGroup(Util.AppendString(quest.Weapon, equippedItem.Type), ItemCategory.Weapon)[0];
				break;

				case 1:
					needItem = SystemDataMgr.Instance.ItemMgr.FindByGroup(quest.Head, ItemType.Head)[0];
					equippedItem = SystemDataMgr.Instance.ItemMgr.Find(Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Head).item_index);
				break;

				case 2:
					needItem = SystemDataMgr.Instance.ItemMgr.FindByGroup(quest.Upper, ItemType.Upper)[0];
					equippedItem = SystemDataMgr.Instance.ItemMgr.Find(Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Upper).item_index);
				break;

				case 3:
					needItem = SystemDataMgr.Instance.ItemMgr.FindByGroup(quest.Lower, ItemType.Lower)[0];
					equippedItem = SystemDataMgr.Instance.ItemMgr.Find(Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Lower).item_index);
				break;

				case 4:
					needItem = SystemDataMgr.Instance.ItemMgr.FindByGroup(quest.Gloves, ItemType.Gloves)[0];
					equippedItem = SystemDataMgr.Instance.ItemMgr.Find(Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Gloves).item_index);
				break;

				case 5:
					needItem = SystemDataMgr.Instance.ItemMgr.FindByGroup(quest.Boots, ItemType.Boots)[0];
					equippedItem = SystemDataMgr.Instance.ItemMgr.Find(Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Boots).item_index);
				break;
			}

			// Among owned items of the required type and group, keeps the highest grade. On ties
			// the first one found is kept.
			List<InventoryData> ownItems = Player.Instance.InvenMgr.GetOwnItemsByGroup(needItem.Type, needItem.Group);
			if (ownItems != null && ownItems.Count > 0)
			{
				for (int j = 0, size = ownItems.Count;j < size;j++) 
				{
					SecureSDataItem find = SystemDataMgr.Instance.ItemMgr.Find(ownItems[j].item_index);

					if (replaceItem == null || replaceItem.Grade < find.Grade)
					{
						replaceItem = find;
						replaceInven = ownItems[j];
					}
				}
			}
			else
			{
				// With no owned match for a weapon slot, tries each weapon type from Gauntlet
				// through Shackle in enum order, using the quest's weapon group joined with that
				// type. It takes the first owned item of the first type that has any, without
				// comparing grades.
				if (needItem.Category == ItemCategory.Weapon)
				{
					for (ItemType type = ItemType.Gauntlet;type <= ItemType.Shackle;type++)
					{
						ownItems = Player.Instance.InvenMgr.GetOwnItemsByGroup(type, Util.AppendString(quest.Weapon, type));
						if (ownItems != null && ownItems.Count > 0)
						{
							replaceItem = SystemDataMgr.Instance.ItemMgr.Find(ownItems[0].item_index);
							replaceInven = ownItems[0];
							break;
						}
					}
				}
			}

			// Display priority: the equipped item when its group already matches the requirement,
			// then the best owned replacement, then the required item itself.
			SecureSDataItem item = null;
			if (needItem.Group == equippedItem.Group)
			{
				item = equippedItem;
			}
			else if (replaceItem != null)
			{
				item = replaceItem;
			}
			else
			{
				item = needItem;
			}

			for (int j = 0, len = panel.Controls.Count;j < len;j++)
			{
				dfControl control = panel.Controls[j];

				// The "Info" child holds the visuals, matched by name, and the "Button" child is
				// the single action button.
				if (control.name.Equals("Info"))
				{
					for (int k = 0, size = control.Controls.Count;k < size;k++)
					{
						dfControl temp = control.Controls[k];
					
						switch (temp.name)
						{
							case "Icon":
								dfSprite icon = temp as dfSprite;
								icon.SpriteName = item.IconName;
							break;

							case "Background":
								dfSprite gradeBackground = temp as dfSprite;
								gradeBackground.SpriteName = Util.GetItemGradeIcon(item.Grade);
							break;

							case "Equip":
								if (needItem.Group == equippedItem.Group)
								{
									temp.IsVisible = true;
								}
								else
								{
									temp.IsVisible = false;
								}
								break;

							case "Name":
								dfLabel name = temp as dfLabel;
								name.Text = Util.LocalizedNameString(item.Index.ToString());
								name.Color = Util.GetItemGradeColor(item.Grade);
							break;

							case "Element":
								// The element and abnormal sprites are hidden when the item has
								// none. Otherwise they get the sprite named Icon_Stat_ plus the
								// type plus Power.
								if (item.Lookup.ElementType == ElementType.None)
								{
									temp.IsVisible = false;
								}
								else
								{
									dfSprite element = temp as dfSprite;
									element.SpriteName = Util.AppendString("Icon_Stat_", item.Lookup.ElementType, "Power");
								}
							break;

							case "Abnormal":
								if (item.Lookup.AbnormalType == AbnormalType.None)
								{
									temp.IsVisible = false;
								}
								else
								{
									dfSprite abnormal = temp as dfSprite;
									abnormal.SpriteName = Util.AppendString("Icon_Stat_", item.Lookup.AbnormalType, "Power");
								}
							break;
						}
					}
				}
				else if (control.name.Equals("Button"))
				{
					dfButton button = control.GetComponent<dfButton>();
					ButtonDataBinding dataBinding = control.GetComponent<ButtonDataBinding>();

					// There are three button states. A matching equipped group gives a disabled
					// EQUIPPED button. An owned replacement gives EQUIP, bound to that inventory
					// entry. Otherwise the button offers MANUFACTURE, bound to the required item's
					// data.
					if (needItem.Group == equippedItem.Group)
					{
						button.BackgroundSprite = "Button_Red_02";
						button.IsEnabled = false;
						button.Text = Util.LocalizedNameString("EQUIPPED");
					}
					else
					{
						if (replaceItem != null)
						{
							button.BackgroundSprite = "Button_Green_02";
							button.IsEnabled = true;
							button.Text = Util.LocalizedNameString("EQUIP");
							dataBinding.data = replaceInven;
							dataBinding.binding = EquipItem<object>;
						}
						else
						{
							button.BackgroundSprite = "Button_Blue_02";
							button.IsEnabled = true;
							button.Text = Util.LocalizedNameString("MANUFACTURE");
							dataBinding.data = needItem;
							dataBinding.binding = ManufactureItem<object>;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Unloads the icon of each nonzero monster field by the same path Init loaded, then nulls the
	/// quest, so a repeated call returns at once.
	/// </summary>
	public void Clear()
	{
		if (quest == null)
		{
			return;
		}		

		panel.IsVisible = false;

		if (quest.Monster1 != 0)
		{
			SecureSDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(quest.Monster1);
			ResourcesMgr.UnLoadResource(Util.AppendString("UI/Monster/", data.icon));
		}

		if (quest.Monster2 != 0)
		{
			SecureSDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(quest.Monster2);
			ResourcesMgr.UnLoadResource(Util.AppendString("UI/Monster/", data.icon));
		}

		if (quest.Monster3 != 0)
		{
			SecureSDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(quest.Monster3);
			ResourcesMgr.UnLoadResource(Util.AppendString("UI/Monster/", data.icon));
		}

		if (quest.Monster4 != 0)
		{
			SecureSDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(quest.Monster4);
			ResourcesMgr.UnLoadResource(Util.AppendString("UI/Monster/", data.icon));
		}

		if (quest.Monster5 != 0)
		{
			SecureSDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(quest.Monster5);
			ResourcesMgr.UnLoadResource(Util.AppendString("UI/Monster/", data.icon));
		}

		quest = null;
	}

	/// <summary>
	/// Sends the bound inventory entry to the server as an item change. OnEquipItem then redraws
	/// the whole panel from the stored quest, so equipped marks and buttons update.
	/// </summary>
	void EquipItem<T>(T inven)
	{
		WebController.Instance.ChangeItem(inven as BMNet.InventoryData, OnEquipItem);
	}

	void OnEquipItem(object packet)
	{
		Init(quest);
	}

	/// <summary>
	/// Checks the recipe's requirements in order: player level, then the cleared level of the
	/// required quest in the saved CLEARQUEST data, then the achievement grade among finished
	/// achievements. The first failure shows a toast and returns. Only when every check passes does
	/// the confirm dialog open, with OnStartManufacture as its callback.
	/// </summary>
	void ManufactureItem<T>(T data)
	{
		SecureSDataItem item = data as SecureSDataItem;
		SDataRecipe info = SystemDataMgr.Instance.RecipeMgr.FindByItemIndex(item.Index);
		
		if (info.MakeNeedLevel > Player.Instance.Level)
		{
			CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDLEVEL"), info.MakeNeedLevel));
			return;
		}
		
		Dictionary<int, int> clear_quests = null;
		SaveDataMgr.LoadUserDictionaryData("?tag=CLEARQUEST", out clear_quests);
		
		if (info.QuestIndex != 0)
		{
			int cleared_level = 0;
			// A missing entry counts as not cleared. For example, a recipe needing quest level 3
			// with a saved cleared level of 2 is refused.
			if (clear_quests != null && clear_quests.TryGetValue(info.QuestIndex, out cleared_level))
			{
				if (info.QuestLevel > cleared_level)
				{
					CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDQUEST"), 
				  		string.Format(Util.LocalizedNameString(info.QuestIndex.ToString()), info.QuestLevel)));
					return;
				}
			}
			else
			{
				CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDQUEST"), 
			  		string.Format(Util.LocalizedNameString(info.QuestIndex.ToString()), info.QuestLevel)));
				return;
			}
		}
		
		if (info.AchievementIndex != 0)
		{
			AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
			if (achievement_mgr != null)
			{
				List<Achievement> releases = achievement_mgr.GetEndAchievements();
				// The scan stops at the first finished achievement whose index matches the
				// recipe's.
				foreach (Achievement elem in releases)
				{
					if (info.AchievementIndex == elem.Index)
					{
						if (elem.Grade < info.AchievementGrade)
						{
							CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDACHIEVEMENT"),
							    Util.LocalizedNameString(Util.AppendString(info.AchievementIndex, '_', info.AchievementGrade))));
							return;
						}
						break;
					}
				}
			}
		}

		confirm.SetManufactureData(info, OnStartManufacture);
	}

	/// <summary>
	/// Redraws the panel first so the new item can appear in its slot, then closes the confirm
	/// dialog and shows the rewarded item returned by the server.
	/// </summary>
	void OnStartManufacture(Res_ItemManuFacture packet)
	{
		Init(quest);

		confirm.Clear();
		reward.Set(SystemDataMgr.Instance.ItemMgr.Find(packet.rewards_item.item_index));
	}

	public void CreateQuest()
    {
        WebController.Instance.CreateQuest(quest.Index, (byte)quest.QuestLevel, OnCreateQuest<object>);
    }
	
	/// <summary>
	/// Saves the act and quest index, then updates the last-played level map keyed by quest index.
	/// That map update and the SaveUserData flush both happen only when a map already exists in
	/// save data. Finally it publishes the quest record and server response to GameMgr before
	/// switching to the game.
	/// </summary>
	void OnCreateQuest<T>(T data)
    {
		Res_CreateQuest _data = data as Res_CreateQuest;

		SaveDataMgr.WriteUserData("?tag=LASTACT", quest.Act);
		SaveDataMgr.WriteUserData("?tag=LASTPLAYQUEST", _data.quest_index);

		Dictionary<int, int> last_lv_quests = null;
		if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTPLAYQUESTLEVEL", out last_lv_quests))
		{
			if (last_lv_quests.ContainsKey(_data.quest_index))
			{
				last_lv_quests[_data.quest_index] = _data.dungeon_level;
			}
			else
			{
				last_lv_quests.Add(_data.quest_index, _data.dungeon_level);
			}

			SaveDataMgr.WriteUserData("?tag=LASTPLAYQUESTLEVEL", last_lv_quests);
			SaveDataMgr.SaveUserData();
		}

        GameMgr.quest_data = quest;
        GameMgr.quest = _data;

        CampMgr.Instance.GoToGame();
    }

	/// <summary>
	/// Closing only runs Clear, which hides the panel and releases the loaded monster icons.
	/// </summary>
	public void Close()
	{
		Clear();
	}
}
