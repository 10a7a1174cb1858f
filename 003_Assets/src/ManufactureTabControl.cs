/*
 * Lists the recipes whose result item matches this tab's item type and keeps their unlock state
 * and "new" badges current. Select builds one row per matching recipe, decides from level, quest
 * and achievement requirements whether the recipe is open, and records open recipes in the saved
 * list. It also wires each row's button to both Manufacture and this tab. select_recipe and items
 * track the highlighted row, and Unselect resets both and removes the rows before the next Select.
 */
using System.Collections.Generic;
using BMNet;
using UnityEngine;

public class ManufactureTabControl : TabControl
{
	public BMNet.ItemType itemType = (BMNet.ItemType)(-1);

	public dfSprite alram;

	private Manufacture manufacture;
	/// <summary>
	/// Maps each listed recipe to its row; Select fills it, and SelectItem and UnSelectItem index
	/// it directly, so a recipe with no row throws there.
	/// </summary>
	private Dictionary<SDataRecipe, dfControl> items = new Dictionary<SDataRecipe, dfControl>();

	private SDataRecipe select_recipe;

	private List<SDataRecipe> new_recipes;

	public override void Wake()
	{
		manufacture = GameObject.FindObjectOfType<Manufacture>();
		base.Wake();
	}

	public override void Init()
	{
		use_step = false;
		base.Init();

		new_recipes = SystemDataMgr.Instance.RecipeMgr.FindNewOpenRecipe();

		SetAlram();
	}
	
	/// <summary>
	/// The tab badge is visible when any newly opened recipe yields an item of exactly this tab's
	/// type; grenade results, which Select lists under Ammo, are not counted for the Ammo tab here.
	/// </summary>
	void SetAlram()
	{
		alram.IsVisible = false;
		for (int i = 0, count = new_recipes.Count; i < count; ++i)
		{
			SDataRecipe recipe = new_recipes[i];

			SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(recipe.ResultIndex);
			if (item.Type == itemType)
			{
				alram.IsVisible = true;

				break;
			}
		}
	}

	public override void Select()
	{
		GameObject ItemMenu = ResourcesMgr.LoadResource("UI/Camp/Item") as GameObject;

		manufacture.SetTabControl(this);

		Dictionary<int, int> clearQuestInfo = null;

		// Maps quest index to cleared level from user save data; if it stays null, quest-gated
		// recipes stay locked.
		SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out clearQuestInfo);

		var recipes = GlobalParser.ToList(SystemDataMgr.Instance.RecipeMgr.dataList);

		var list = new List<int>();
		// Indices of recipes already opened; a failed load starts from an empty list.
		if (SaveDataMgr.LoadUserListData<int>("?tag=OPENRECIPE", out list) == false)
			list = new List<int>();

		for (int i = 0, count = recipes.Count; i < count; ++i)
		{
			SDataRecipe recipe = recipes[i];
			SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(recipe.ResultIndex);

			// The Ammo tab also lists grenade results.
			if ((itemType == ItemType.Ammo && item.Type == ItemType.Grenade) || item.Type == itemType)
			{
				bool isOpen = false;

				// Requirements are checked in order, each only if the previous one passed: level,
				// then quest, then achievement. E.g. MakeNeedLevel 10 at player level 12 opens the
				// recipe, but QuestIndex 5 with QuestLevel 2 and a cleared level of 1 locks it
				// again.
				if (recipe.MakeNeedLevel <= Player.Instance.Level)
				{
					isOpen = true;
				}

				if (isOpen && recipe.QuestIndex != 0)
				{
					isOpen = false;

					int clearQuestLevel = 0;

					if (clearQuestInfo != null)
					{
						if (clearQuestInfo.TryGetValue(recipe.QuestIndex, out clearQuestLevel))
						{
							if (recipe.QuestLevel <= clearQuestLevel)
								isOpen = true;
						}
					}
				}

				if (isOpen && recipe.AchievementIndex != 0)
				{ 
					isOpen = false;

					AchievementMgr achievementMgr = Player.Instance.AchievementMgr;

					if (achievementMgr != null)
					{
						// Only the first finished achievement with the recipe's index is checked,
						// and its grade must reach the recipe's grade.
						List<Achievement> achievements = achievementMgr.GetEndAchievements();
						for (int j = 0, jCount = achievements.Count; j < jCount; ++j)
						{
							Achievement achievement = achievements[j];
							if (achievement.Index == recipe.AchievementIndex)
							{
								if (achievement.Grade >= recipe.AchievementGrade)
									isOpen = true;

								break;
							}
						}
					}
				}

				if (isOpen)
				{
					// Each open recipe is added once, and the list is written back after the loop.
					if (!list.Contains(recipe.Index))
						list.Add(recipe.Index);
				}

				dfControl item_object = control.AddPrefab(ItemMenu);
				// Add throws if the recipe already has a row, so Unselect must clear the map
				// before Select runs again.
				items.Add(recipe, item_object);

				for (int j = 0, controlCount = item_object.Controls.Count; j < controlCount; j++)
				{
					dfControl columnChild = item_object.Controls[j];
					switch (columnChild.name)
					{
						case "Icon":
							dfSprite itemIcon = columnChild as dfSprite;
							itemIcon.SpriteName = item.IconName;
							break;

						case "Equip":
							columnChild.IsVisible = false;
							break;

						case "Alram":
							if (new_recipes.Contains(recipe))
								columnChild.IsVisible = true;
							else
								columnChild.IsVisible = false;
							break;

						case "Lock":
							// Locked rows keep the prefab's Lock visibility; only open rows hide
							// it.
							if (isOpen)
								columnChild.IsVisible = false;

							break;

						case "Collected":
							switch (item.Category)
							{
								case ItemCategory.Equipment:
								case ItemCategory.Item:
									columnChild.IsVisible = false;
									// Equipment and items count as collected when any owned item
									// in the same group and subgroup has the same type.
									List<InventoryData> invenItems = Player.Instance.InvenMgr.GetOwnItemsBySubGroup(Player.Instance.InvenMgr.GetOwnItemsByGroup(item.Group), item.SubGroup);
									for (int k = 0, kCount = invenItems.Count; k < kCount; ++k)
									{
										InventoryData inven = invenItems[k];
										SecureSDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
										if (itemData.Type == item.Type)
										{
											columnChild.IsVisible = true;
											break;
										}
									}
									break;

								case ItemCategory.Expendable:
									// Expendables hide the mark only when none with that exact
									// index are owned.
									if (Player.Instance.InvenMgr.GetOwnItemsByIndex(item.Index).Count == 0)
										columnChild.IsVisible = false;
									break;

								case ItemCategory.Asset:
									columnChild.IsVisible = false;
									break;
							}
							break;

						case "Frame":
							columnChild.IsVisible = false;
							break;

						case "Element":
							if (item.Lookup.ElementType == ElementType.None)
								columnChild.IsVisible = false;
							else
							{
								dfSprite Element = columnChild as dfSprite;
								Element.SpriteName = Util.AppendString("Icon_Stat_", item.Lookup.ElementType, "Power");
							}
							break;

						case "Abnormal":
							if (item.Lookup.AbnormalType== AbnormalType.None)
								columnChild.IsVisible = false;
							else
							{
								dfSprite Abnormal = columnChild as dfSprite;
								Abnormal.SpriteName = Util.AppendString("Icon_Stat_", item.Lookup.AbnormalType, "Power");
							}
							break;

						case "Background":
							dfSprite background = columnChild as dfSprite;
							background.SpriteName = Util.GetItemGradeIcon(item.Grade);
							break;

						case "Name":
							dfLabel itemName = columnChild as dfLabel;
							itemName.Text = Util.LocalizedNameString(item.Index.ToString());
							break;

						case "Grade":
							dfLabel itemRare = columnChild as dfLabel;
							itemRare.Text = string.Format(Util.LocalizedContentsString("GRADE"), item.Grade);
							itemRare.Color = Util.GetItemGradeColor(item.Grade);
							break;

						case "Count":
							columnChild.IsVisible = false;
							break;
					}
				}

				ButtonDataBinding button = item_object.GetComponent<ButtonDataBinding>();
				button.data = recipe;
				// Manufacture's handler runs first, then this tab's highlight.
				button.binding = manufacture.SelectItem<object>;
				button.binding += SelectItem;
				// select_recipe is set only by SelectItem, so once one row's button has sent, the
				// remaining rows are drawn unhighlighted.
				if (select_recipe == null)
				{
					button.Send();
				}
				else
				{
					UnSelectItem(recipe);
				}
			}
		}

		SaveDataMgr.WriteUserData<int>("?tag=OPENRECIPE", list);
		SaveDataMgr.SaveUserData();

		// Recomputed after the save so that both the tab badge and Manufacture get the current set
		// of new recipes.
		new_recipes = SystemDataMgr.Instance.RecipeMgr.FindNewOpenRecipe();

		SetAlram();

		manufacture.SetAlram(new_recipes);

		dfScrollPanel parentable_control = control as dfScrollPanel;
		// Returns the scroll panel to the top for the fresh list.
		parentable_control.ScrollPosition = Vector2.zero;
	}

	public override void Unselect()
	{
		select_recipe = null;

		items.Clear();

		Util.AllRemoveChildControl(control);
	}

	public void UnSelectItem(SDataRecipe recipe)
	{
		if (recipe == null)
			return;

		// Precondition: the recipe must have a row in items.
		dfControl item = items[recipe];
		for (int i = 0; i < item.Controls.Count; i++)
		{
			dfControl columnChild = item.Controls[i];
			switch (columnChild.name)
			{
				case "Frame":
					columnChild.IsVisible = false;
					break;
			}
		}
	}

	public void SelectItem<T>(T data)
	{
		// Hides the previous highlight first; UnSelectItem skips a null recipe.
		UnSelectItem(select_recipe);

		// data must be a listed recipe; anything else becomes a null key, and indexing items with
		// it throws.
		SDataRecipe recipe = data as SDataRecipe;
		select_recipe = recipe;

		dfControl item = items[select_recipe];
		for (int i = 0; i < item.Controls.Count; i++)
		{
			dfControl columnChild = item.Controls[i];
			switch (columnChild.name)
			{
				case "Frame":
					columnChild.IsVisible = true;
					break;
			}
		}
	}
}
