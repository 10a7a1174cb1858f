/*
 * Shows a quest's information card with a five-tab level selector. SetInformation works out the
 * highest selectable level from the cleared ranks, player level and prerequisite quest, resets the
 * tabs, and restores the saved last level clamped to that maximum. It then calls SelectLevel,
 * which swaps in the record for the chosen level and fills the labels through SetInfo. A locked
 * quest goes straight to SetInfo(false), which hides the selector and explains the requirement.
 * CreateQuest disables the component while its request is out, and OnCreateQuest records
 * last-played data and enters the game.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class QuestInformation : MonoBehaviour 
{
	public dfTabstrip selector;
	public dfLabel recommendLevel;
	public dfControl control;
	private SDataQuest cur_quest;

	/// <summary>
	/// Highest level the player may select, from 1 to 5. It is reset on every SetInformation call.
	/// </summary>
	private int max_level = 1;
	/// <summary>
	/// Maps a quest level to its clear rank, holding only levels with a nonzero rank.
	/// </summary>
	private Dictionary<byte, byte> ranks = new Dictionary<byte, byte>();

	public void SetInformation(SDataQuest quest, MyQuestData my_quest, bool open)
	{
		max_level = 1;
		ranks.Clear();

		cur_quest = quest;

		if (open)
		{
			if (my_quest != null)
			{
				for (int i = 0, cnt = my_quest.clear_rank_info.Count;i < cnt;i++)
				{
					QuestRankData elem = my_quest.clear_rank_info[i];
				
					// Only cleared levels raise the maximum. For example, ranks for levels 1 and 2
					// give max_level 2.
					if (elem.clear_Rank != 0)
					{
						max_level = max_level >= elem.quest_level ? max_level : elem.quest_level;

						if (elem.clear_Rank != 0)
						{
							ranks.Add(elem.quest_level, elem.clear_Rank);
						}
					}
				}

				// Below 5, one more level unlocks when the player's level reaches that level's
				// PlayLevel and either it has no prerequisite quest or the saved cleared level of
				// that prerequisite meets PrevLevel. With no my_quest, max_level stays 1.
				if (max_level < 5)
				{
					SDataQuest max_level_quest = SystemDataMgr.Instance.QuestMgr.Find(Util.AppendString(my_quest.quest_index, max_level + 1));
					Dictionary<int, int> clear_quests = null;
					SaveDataMgr.LoadUserDictionaryData("?tag=CLEARQUEST", out clear_quests);

					if (max_level_quest.PlayLevel <= Player.Instance.Level)
					{
					    if (max_level_quest.PrevIndex != 0)
						{
							int cleared_level = 1;
							if (clear_quests.TryGetValue(max_level_quest.PrevIndex, out cleared_level))
							{
								if (cleared_level >= max_level_quest.PrevLevel)
								{
									max_level++;
								}
							}
						}
						else
						{
							max_level++;
						}
					}
				}
				else
				{
					max_level = 5;
				}
			}

			// Tabs are walked 1-based, so each binding's data is the level number. Every tab is
			// reset to grey first, and tabs up to max_level hide their child sprite.
			for (int i = 1;i <= selector.Controls.Count;i++)
			{
				ButtonDataBinding dataBinding = selector.Controls[i - 1].GetComponent<ButtonDataBinding>();
				dataBinding.data = i;
				dataBinding.binding = SelectLevel<object>;

				dfButton button = selector.Controls[i - 1] as dfButton;
				button.BackgroundColor = button.FocusBackgroundColor = button.NormalBackgroundColor = button.PressedBackgroundColor = new Color32(120, 120, 120, 255);
				button.TextColor = button.FocusTextColor = button.NormalTextColor = button.PressedTextColor = Color.black;

				if (i <= max_level)
				{
					dfSprite sprite = button.GetComponentInChildren<dfSprite>();
					sprite.IsVisible = false;
				}
			}

			Dictionary<int, int> last_lv_quests = null;
			// Restores the saved level for this quest. A saved level above max_level is clamped
			// down and written back, and a quest with no entry starts at level 1. The map is
			// written with WriteUserData but not flushed to disk here.
			if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTPLAYQUESTLEVEL", out last_lv_quests))
			{
				int find = 1;
				if (last_lv_quests.TryGetValue(quest.Index, out find))
				{
					//최고 레벨 초과시에는 최고레벨로 셋팅
					if (find > max_level)
					{
						selector.SelectedIndex = max_level - 1;
						SelectLevel(max_level);

						find = max_level;

						last_lv_quests[quest.Index] = find;
					}
					else
					{
						selector.SelectedIndex = find - 1;
						SelectLevel(find);
					}
				}
				else
				{
					selector.SelectedIndex = 0;
					SelectLevel(1);

					last_lv_quests.Add(quest.Index, 1);
				}

				SaveDataMgr.WriteUserData("?tag=LASTPLAYQUESTLEVEL", last_lv_quests);
			}
			else
			{
				selector.SelectedIndex = 0;
				SelectLevel(1);

				last_lv_quests = new Dictionary<int, int>();
				last_lv_quests.Add(quest.Index, 1);

				SaveDataMgr.WriteUserData("?tag=LASTPLAYQUESTLEVEL", last_lv_quests);
			}
		}
		else
		{
			SetInfo(false);
		}
	}

	/// <summary>
	/// Scene names containing one of three names share that texture, and any other scene looks up
	/// its texture by the exact scene name.
	/// </summary>
	public void SetTexture(Dictionary<string, Texture2D> textures)
	{
		dfTextureSprite sprite = control.GetComponentInChildren<dfTextureSprite>();

		if (cur_quest.Scene.Contains("RuinVillage"))
		{
			sprite.Texture = textures["RuinVillage"];
		}
		else if (cur_quest.Scene.Contains("GrassLand"))
		{
			sprite.Texture = textures["GrassLand"];
		}
		else if (cur_quest.Scene.Contains("CliffDay"))
		{
			sprite.Texture = textures["CliffDay"];
		}
		else
		{
			sprite.Texture = textures[cur_quest.Scene];
		}
	}

	/// <summary>
	/// With open false, values show "-" and Terms names the first unmet condition: player level
	/// before the prerequisite quest. With open true, Terms is hidden.
	/// </summary>
	void SetInfo(bool open)
	{
		if (!open)
		{
			selector.gameObject.SetActive(false);

			dfButton button = control.GetComponentInChildren<dfButton>();
			button.IsEnabled = false;
		}

		dfLabel[] labels = control.GetComponentsInChildren<dfLabel>();
		for (int i = 0, cnt = labels.Length;i < cnt;i++)
		{
			dfLabel label = labels[i];

			switch (label.name)
			{
				case "Title":
					string title = Util.LocalizedNameString(cur_quest.Index.ToString());
					label.Text = string.Format(title, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", cur_quest.QuestLevel)));
					break;

				case "GoalValue":
					if (open)
					{
						label.Text = Util.LocalizedNameString(Util.AppendString(cur_quest.Index, '_', cur_quest.QuestLevel));
					}
					else
					{
						label.Text = "-";
					}
					break;

				case "EXPValue":
					if (open)
					{
						label.Text = Util.ConvertNumberForm(cur_quest.EXP);
					}
					else
					{
						label.Text = "-";
					}
					break;

				case "GoldValue":
					if (open)
					{
						label.Text = Util.ConvertNumberForm(cur_quest.Gold);
					}
					else
					{
						label.Text = "-";
					}
					break;

				case "LimitTimeValue":
					if (open)
					{
						label.Text = Util.ConvertDetailTimeString(cur_quest.LimitTime);
					}
					else
					{
						label.Text = "-";
					}
					break;

				case "Terms":
					if (open)
					{
						label.transform.gameObject.SetActive(false);
					}
					else
					{
						if (cur_quest.PlayLevel > Player.Instance.Level)
						{
							string level = Util.LocalizedContentsString("LEVELCONDITION");
							label.Text = string.Format(level, cur_quest.PlayLevel);
						}
						else if (cur_quest.PrevIndex != 0)
						{
							string condition = Util.LocalizedContentsString("QUESTCONDITION");
							string quest = Util.LocalizedNameString(cur_quest.PrevIndex.ToString());

							label.Text = string.Format(condition, string.Format(quest, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", cur_quest.PrevLevel))));
						}
					}
					break;

				case "StoryValue":
					label.Text = Util.LocalizedContentsString(Util.AppendString(cur_quest.Index, '_', cur_quest.QuestLevel));
					break;

				case "RankValue":
					if (open && ranks.ContainsKey((byte)cur_quest.QuestLevel))
					{
						// The stored byte rank is shown as the name of the matching ClearRankType
						// member.
						label.Text = System.Enum.GetName(typeof(ClearRankType), ranks[(byte)cur_quest.QuestLevel]);
					}
					else
					{
						label.Text = string.Empty;
					}

					break;

				case "RecommendLevelValue":
					int recommendLevel = cur_quest.RecommendLevel;
					// The recommended level turns yellow when the player is below it.
					if (Player.Instance.Level >= recommendLevel)
					{
						label.Color = Color.white;
					}
					else
					{
						label.Color = Color.yellow;
					}
					label.Text = string.Format(Util.LocalizedContentsString("RECOMMENDLEVEL"), recommendLevel);
					break;
			}
		}
	}

	/// <summary>
	/// A level above max_level is checked in order: play level, then a rank for the previous level,
	/// then the prerequisite's cleared level. Any failure shows a toast and returns, leaving the
	/// selection unchanged. A level within range un-highlights the current tab, loads the record
	/// for the chosen level, highlights its tab and redraws through SetInfo.
	/// </summary>
	void SelectLevel<T>(T lv)
	{
		int select = System.Convert.ToInt32(lv);

		if (select > max_level)
		{
			Dictionary<int, int> clear_quests = null;
			SaveDataMgr.LoadUserDictionaryData("?tag=CLEARQUEST", out clear_quests);
			// Quest records are keyed by quest index joined with level number.
			SDataQuest max_level_quest = SystemDataMgr.Instance.QuestMgr.Find(Util.AppendString(cur_quest.Index, select));
			int cleared_level = 0;
			if (max_level_quest.PrevIndex != 0 && clear_quests.ContainsKey(max_level_quest.PrevIndex))
			{
				cleared_level = clear_quests[max_level_quest.PrevIndex];
			}
			
			if (max_level_quest.PlayLevel > Player.Instance.Level)
			{
				CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDLEVEL"), max_level_quest.PlayLevel));
				return;
			}
			else if (!ranks.ContainsKey((byte)(max_level_quest.QuestLevel - 1)))
			{
				CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDQUEST"), 
					string.Format(Util.LocalizedNameString(max_level_quest.Index.ToString()), (max_level_quest.QuestLevel - 1))));
				return;
			}
			else if (max_level_quest.PrevLevel > cleared_level)
			{
				CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDQUEST"), 
					string.Format(Util.LocalizedNameString(max_level_quest.PrevIndex.ToString()), max_level_quest.PrevLevel)));
				return;
			}
		}
		else
		{
			// QuestLevel is 1-based, so its tab sits at index QuestLevel minus 1.
			dfButton button = selector.Controls[cur_quest.QuestLevel - 1] as dfButton;
			button.BackgroundColor = button.FocusBackgroundColor = button.NormalBackgroundColor = button.PressedBackgroundColor = new Color32(120, 120, 120, 255);
			button.TextColor = button.FocusTextColor = button.NormalTextColor = button.PressedTextColor = Color.black;

			cur_quest = SystemDataMgr.Instance.QuestMgr.Find(Util.AppendString(cur_quest.Index, select));	
		}
		
		dfButton targetButton = selector.Controls[cur_quest.QuestLevel - 1] as dfButton;
		targetButton.BackgroundColor = targetButton.FocusBackgroundColor = targetButton.NormalBackgroundColor = targetButton.PressedBackgroundColor = Color.white;
		targetButton.TextColor = targetButton.FocusTextColor = targetButton.NormalTextColor = targetButton.PressedTextColor = Color.white;

		SetInfo(true);
	}

	public void OnQuestGuide()
	{
		WebController.Instance.GetInventory(OnGetInventory<object>);
	}

	void OnGetInventory<T>(T data)
	{
		// After the inventory response, asks the current camp section, as an Altar, to open the
		// quest guide for the currently selected level's record.
		Altar altar = CampMgr.Instance.CurSection as Altar;
		altar.OnQuestGuide(cur_quest);
	}

	public void CreateQuest()
	{
		// The enabled flag guards against repeat requests. It is cleared as soon as one is sent,
		// and nothing in this class sets it back.
		if (enabled)
		{
			WebController.Instance.CreateQuest(cur_quest.Index, (byte)cur_quest.QuestLevel, OnCreateQuest<object>);
			enabled = false;
		}
	}
	
	void OnCreateQuest<T>(T data)
	{
		Res_CreateQuest _data = data as Res_CreateQuest;

		SaveDataMgr.WriteUserData("?tag=LASTACT", cur_quest.Act);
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
		}

		// Save data is flushed every time, even when no last-played level map existed.
		SaveDataMgr.SaveUserData();

		GameMgr.quest_data = cur_quest;
		GameMgr.quest = _data;
		
		CampMgr.Instance.GoToGame();
	}
}
