/*
 * Drives a blood pact screen: it fetches the player's match record and the ranking from the web
 * controller, builds rows from prefabs, and lets a row's buttons restart a match or open another
 * player's equipment view. SetSalvation starts a chain in which OnGetSalation fills the record
 * list and then requests the ranking, whose reply reaches SetRankList. A retry button leads
 * through StartSalvation and OnStartSalvation to CreateSalvation, whose reply hands the quest and
 * match to GameMgr and enters the game. Info buttons lead through ViewPlayer and OnViewPlayer to
 * SetItemList, which keeps the items dictionary and select_item for selection until
 * ClosePlayerInfo clears both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using BMNet;

public class BloodPact : MonoBehaviour {
	public dfControl my_rank;
	public dfScrollPanel rank, recorder;
	public dfPanel compensation;
	public dfLabel salvation_price;

	public dfTabstrip infoTabStrip;
	public dfScrollPanel item_list;
	public ItemInformation item_info;

	public UnityEngine.Color32 corrupt_color = Color.red;
	public UnityEngine.Color32 judge_color = Color.blue;
	public UnityEngine.Color32 select_color = Color.white;
	public UnityEngine.Color32 unselect_color = Color.gray;

	public dfLabel user_tip;
	public dfPanel user_information;
	/// <summary>
	/// Maps each worn item shown in item_list to its row, so SelectItem and UnSelectItem can find
	/// the row's Frame child; SetItemList fills it and only ClearItemList empties it.
	/// </summary>
	private Dictionary<WearItemData, dfControl> items = new Dictionary<WearItemData, dfControl>();

	public dfSprite search_highlight;

	/// <summary>
	/// Match from the last pressed retry button; StartSalvation sets it and OnStartSalvation reads
	/// and rewrites its play_type.
	/// </summary>
	private BloodPactMatchData match;
	private OtherCharacterData user;
	private WearItemData select_item;
	/// <summary>
	/// Quest picked in OnStartSalvation and handed to GameMgr once the server confirms the match.
	/// </summary>
	private SDataQuest cur_quest;

	public OtherCharacterData User {
		get { return this.user; }
	}

	/// <summary>
	/// Rows are only ever added by SetMatchList and SetRankList, so this must run before a new
	/// SetSalvation or the old rows stay beside the new ones.
	/// </summary>
	public void Clear() {
		this.compensation.IsVisible = false;

		Util.AllRemoveChildControl(this.rank);
		Util.AllRemoveChildControl(this.recorder);
	}

	public void SetSalvation() {
		// The highlight shows only at level exactly 10 while ExistUserData reports nothing under
		// this key, which OnCreateSalvation writes once a match has started.
		if(Player.Instance.Level == 10 && !SaveDataMgr.ExistUserData("?tag=FIRSTSALVATION")) {
			this.search_highlight.IsVisible = true;
		}
		else {
			this.search_highlight.IsVisible = false;
		}
		this.compensation.IsVisible = false;

		// The displayed price is the BuyPrice of item 96002, prefixed with the bone sprite markup.
		SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(96002);
		this.salvation_price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), Util.ConvertNumberForm(item.BuyPrice));

		// The ranking is requested only from OnGetSalation, so the two requests run one after the
		// other, never side by side.
		WebController.Instance.GetBloodPact(this.OnGetSalation);
	}

	private void OnGetSalation<T>(T data) {
		// The reply is cast with as, so a reply of another type gives null here.
		Res_BloodPactMatchList value = data as Res_BloodPactMatchList;
		this.SetMatchList(value.list);

		WebController.Instance.GetBloodRank(this.OnSetRank);
	}

	private void OnSetRank<T>(T data) {
		Res_BloodPactRankList value = data as Res_BloodPactRankList;
		this.SetRankList(value);
	}

	/// <summary>
	/// Bound to a record row's retry button, so data is that row's BloodPactMatchData. Play types 0
	/// and 11 are priced with item 96004 and all others with 96003, the same choice the Price label
	/// makes in SetMatchList. Too little bone opens a one-button popup, hiding opens a close popup,
	/// and otherwise the match starts at once; both popups are given OnStartSalvation as their
	/// callback.
	/// </summary>
	private void StartSalvation<T>(T data) {
		this.match = data as BloodPactMatchData;

		SecureSDataItem item = null;
		int price = 0;

		if(this.match.play_type == 0 || this.match.play_type == 11) {
			item = SystemDataMgr.Instance.ItemMgr.Find(96004);
		}
		else {
			item = SystemDataMgr.Instance.ItemMgr.Find(96003);
		}
		price = item.BuyPrice;

		if(Player.Instance.Bone < price) {
			Popup popup = PopupMgr.AddPopup(PopupType.ONE, this.OnStartSalvation);
			popup.SetData<string>("SHORTAGEBONE");
		}
		else if(Player.Instance.IsHiding) {
			Popup popup = PopupMgr.AddPopup(PopupType.CLOSE, this.OnStartSalvation);
			popup.SetData<string>("CANCELHIDE");
		}
		else {
			this.OnStartSalvation(true);
		}
	}

	/// <summary>
	/// Types 0 and 11 become 11 and draw a quest index from 29900 to 29902; types 10 and 12 become
	/// 12 and draw from 29800 to 29802, since Random.Range with ints excludes the upper bound. The
	/// quest key is built by Util.AppendString from the drawn index and 1. The rewrite changes the
	/// row's BloodPactMatchData in place, so a second press on the same row sends the rewritten
	/// type.
	/// </summary>
	private void OnStartSalvation(bool is_ok) {
		if(is_ok) {
			int quest_index = 0;

			if(this.match.play_type == 0 || this.match.play_type == 11) {
				this.match.play_type = 11;
				quest_index = UnityEngine.Random.Range(29900, 29903);
			}
			else if(this.match.play_type == 10 || this.match.play_type == 12) {
				this.match.play_type = 12;
				quest_index = UnityEngine.Random.Range(29800, 29803);
			}

			this.cur_quest = SystemDataMgr.Instance.QuestMgr.Find(Util.AppendString(quest_index, 1));
			WebController.Instance.CreateSalvation(this.cur_quest.Index, this.cur_quest.PlayLevel, this.match.play_type, this.match.match_sn, 0, 0, this.OnCreateSalvation);
		}
	}

	/// <summary>
	/// The flag is written and saved before leaving the screen, so the SetSalvation check finds it
	/// later; GameMgr then receives the quest chosen in OnStartSalvation and the server's start
	/// reply.
	/// </summary>
	private void OnCreateSalvation<T>(T data) {
		SaveDataMgr.WriteUserData<bool>("?tag=FIRSTSALVATION", false);
		SaveDataMgr.SaveUserData();

		Res_BloodPactMatchStart value = data as Res_BloodPactMatchStart;

		GameMgr.quest_data = this.cur_quest;
		GameMgr.salvation = value;

		CampMgr.Instance.GoToGame();
	}
	
	/// <summary>
	/// Builds one RecordList row per match into recorder and binds the row's buttons to that match.
	/// </summary>
	private void SetMatchList(List<BloodPactMatchData> list) {
		GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/RecordList") as GameObject;

		// Reverse works in place on the list from the reply, so rows appear in the opposite order
		// to the server's list.
		list.Reverse();

		for(int length = list.Count, i = 0; i < length; i++) {
			BloodPactMatchData data = list[i];
			dfControl item = this.recorder.AddPrefab(prefab);
			dfPanel back = item as dfPanel;

			// Type 0 rows use the second background, every other type the first.
			if(data.play_type == 0) {
				back.BackgroundSprite = "BloodPact_Background_02";
			}
			else {
				back.BackgroundSprite = "BloodPact_Background_01";
			}

			for(int child_length = item.Controls.Count, j = 0; j < child_length; j++) {
				dfControl child = item.Controls[j];

				switch(child.name) {
					case "Name":
						dfLabel user = child as dfLabel;

						user.Text = data.character_name;
						break;
					case "Result":
						dfLabel value = child as dfLabel;

						// Types 10, 11 and 12 each pick a win or lose key; type 0 goes through
						// default, and any other type leaves the prefab's text unchanged.
						if(data.match_result) {
							switch(data.play_type) {
								default:
									if(data.play_type == 0) {
										value.Text = Util.LocalizedNameString("CORRUPTATTACKWIN");
									}
									break;
								case 10:
									value.Text = Util.LocalizedNameString("SALVATIONWIN");
									break;
								case 11:
									value.Text = Util.LocalizedNameString("REVENGEWIN");
									break;
								case 12:
									value.Text = Util.LocalizedNameString("RETRYWIN");
									break;
							}
						}
						else {
							switch(data.play_type) {
								default:
									if(data.play_type == 0) {
										value.Text = Util.LocalizedNameString("CORRUPTATTACKLOSE");
									}
									break;
								case 10:
									value.Text = Util.LocalizedNameString("SALVATIONLOSE");
									break;
								case 11:
									value.Text = Util.LocalizedNameString("REVENGELOSE");
									break;
								case 12:
									value.Text = Util.LocalizedNameString("RETRYLOSE");
									break;
							}
						}
						break;
					case "Point":
						dfLabel fame = child as dfLabel;

						fame.Text = Util.ConvertNumberForm(data.rewardfame);
						break;
					case "Retry":
						// Finished or won matches get no retry button; for open ones the caption
						// is revenge for types 0 and 11 and retry for 10 and 12, and the binding
						// passes this row's match to StartSalvation.
						if(data.iscomplete || data.match_result) {
							child.IsVisible = false;
						}
						else {
							dfButton retry = child as dfButton;

							if(data.play_type == 0 || data.play_type == 11) {
								retry.Text = Util.LocalizedNameString("REVENGE");
							}
							else if(data.play_type == 10 || data.play_type == 12) {
								retry.Text = Util.LocalizedNameString("RETRYSALVATION");
							}

							ButtonDataBinding retry_data = child.GetComponent<ButtonDataBinding>();
							retry_data.data = data;
							retry_data.binding = this.StartSalvation<object>;
						}
						break;
					// ViewPlayer reads character_sn by reflection, so the bound object needs a
					// public long field of that name.
					case "Info":
						ButtonDataBinding info_data = child.GetComponent<ButtonDataBinding>();
						info_data.data = data;
						info_data.binding = this.ViewPlayer<object>;
						break;
					case "Price":
						SecureSDataItem price_item = null;
						dfLabel price = child as dfLabel;

						// price_item stays null for hidden rows, which skips the text below; the
						// item choice matches StartSalvation, so the shown price is the one
						// checked against bone.
						if(data.iscomplete || data.match_result) {
							child.IsVisible = false;
						}
						else if(data.play_type == 0 || data.play_type == 11) {
							price_item = SystemDataMgr.Instance.ItemMgr.Find(96004);
						}
						else {
							price_item = SystemDataMgr.Instance.ItemMgr.Find(96003);
						}

						if(price_item != null) {
							price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), Util.ConvertNumberForm(price_item.BuyPrice));
						}
						break;
					case "Time":
						dfLabel time = child as dfLabel;

						// Elapsed time is the current local time minus the registration date
						// converted to local; a match registered 90 minutes ago gives a 1:30 span
						// to ConvertTimesAgoString.
						time.Text = Util.ConvertTimesAgoString(DateTime.Now - data.reg_date.ToLocalTime());
						break;
				}
			}
		}
	}

	/// <summary>
	/// Fills the my_rank header from my_rank_data, with "-" for each text field when that is null,
	/// then appends one RankList row per entry of rank_list_data.
	/// </summary>
	public void SetRankList(Res_BloodPactRankList rankData) {
		GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/RankList") as GameObject;
		
		for(int length = this.my_rank.Controls.Count, i = 0; i < length; i++) {
			dfControl child = this.my_rank.Controls[i];
			
			switch(child.name) {
				case "Name":
					dfLabel name = child as dfLabel;

					name.Text = Player.Instance.Name;
					break;
				case "Point":
					dfLabel point = child as dfLabel;

					if(rankData.my_rank_data != null) {
						point.Text = Util.ConvertNumberForm(rankData.my_rank_data.rank_point);
					}
					else {
						point.Text = "-";
					}
					break;
				case "Rank":
					dfLabel rank = child as dfLabel;

					if(rankData.my_rank_data != null) {
						rank.Text = rankData.my_rank_data.rank.ToString();
					}
					else {
						rank.Text = "-";
					}
					break;
				case "RankIcon":
					dfSprite rank_icon = child as dfSprite;

					// Rank 1 gets the first group icon, 2 to 30 the second, 31 to 100 the third,
					// and above 100 or no rank the outside icon; rank 45 passes the 100 test,
					// fails the 30 test and gets the third group.
					if(rankData.my_rank_data != null) {
						if(rankData.my_rank_data.rank <= 100) {
							if(rankData.my_rank_data.rank <= 30) {
								if(rankData.my_rank_data.rank == 1) {
									rank_icon.SpriteName = "Icon_BloodPact_FirstGroup";
								}
								else {
									rank_icon.SpriteName = "Icon_BloodPact_SecondGroup";
								}
							}
							else {
								rank_icon.SpriteName = "Icon_BloodPact_ThirdGroup";
							}
						}
						else {
							rank_icon.SpriteName = "Icon_BloodPact_OutsideGroup";
						}
					}
					else {
						rank_icon.SpriteName = "Icon_BloodPact_OutsideGroup";
					}
					break;
				case "Info":
					dfLabel info = child as dfLabel;

					if(rankData.my_rank_data != null) {
						string format = Util.LocalizedContentsString("WINLOSE");

						// The localized WINLOSE format receives win_count and lose_count as its
						// first and second arguments.
						info.Text = string.Format(format, rankData.my_rank_data.win_count, rankData.my_rank_data.lose_count);
					}
					else {
						info.Text = "-";
					}
					break;
			}
		}

		if(rankData.rank_list_data != null) {
			for(int length = rankData.rank_list_data.Count, i = 0; i < length; i++) {
				Top100RankData data = rankData.rank_list_data[i];
				dfControl item = this.rank.AddPrefab(prefab);

				for(int child_length = item.Controls.Count, j = 0; j < child_length; j++) {
					dfControl child = item.Controls[j];
					
					switch(child.name) {
						case "Name":
							dfLabel name = child as dfLabel;

							name.Text = data.character_name;
							break;
						case "Point":
							dfLabel point = child as dfLabel;

							point.Text = Util.ConvertNumberForm(data.rank_point);
							break;
						case "Info":
							ButtonDataBinding info_data = child.GetComponent<ButtonDataBinding>();
							info_data.data = data;
							info_data.binding = this.ViewPlayer<object>;
							break;
						case "Rank":
							dfLabel rank = child as dfLabel;

							rank.Text = data.rank.ToString();
							break;
						case "RankIcon":
							dfSprite rank_icon = child as dfSprite;

							// Unlike the header, rows ranked above 100 keep the prefab's sprite,
							// since there is no else branch here.
							if(data.rank <= 100) {
								if(data.rank <= 30) {
									if(data.rank == 1) {
										rank_icon.SpriteName = "Icon_BloodPact_FirstGroup";
									}
									else {
										rank_icon.SpriteName = "Icon_BloodPact_SecondGroup";
									}
								}
								else {
									rank_icon.SpriteName = "Icon_BloodPact_ThirdGroup";
								}
							}
							break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Serves both BloodPactMatchData and Top100RankData rows by looking up a public field named
	/// character_sn; GetField returns null when it is absent, and unboxing throws unless the boxed
	/// value is exactly long.
	/// </summary>
	private void ViewPlayer<T>(T data) {
		Type type = data.GetType();
		FieldInfo info = type.GetField("character_sn");
		long sn = (long)info.GetValue(data);

		WebController.Instance.GetFriendsInfo(sn, this.OnViewPlayer);
	}

	/// <summary>
	/// Stores the fetched player in user, which the User property exposes and ViewPlayerInfo and
	/// SetItemList read.
	/// </summary>
	private void OnViewPlayer<T>(T data) {
		Res_GetOtherCharacterData value = data as Res_GetOtherCharacterData;
		this.user = value.character_data;

		this.ViewPlayerInfo();
	}

	/// <summary>
	/// Dispatches on the exact runtime type of the selected tab's TabControl, so a subclass of
	/// these three types matches none of the branches and nothing is refreshed.
	/// </summary>
	public void SetInformation() {
		TabControl current = this.infoTabStrip.TabPages.Controls[this.infoTabStrip.SelectedIndex].GetComponent<TabControl>();
		Type type = current.GetType();

		if(type == typeof(UserPreviewTabControl)) {
			UserPreviewTabControl control = current as UserPreviewTabControl;

			control.Respawn();
		}
		else if(type == typeof(UserCharacterInfoTabControl)) {
			UserCharacterInfoTabControl control = current as UserCharacterInfoTabControl;

			control.SetInformation();
		}
		else if(type == typeof(UserSkillTabControl)) {
			UserSkillTabControl control = current as UserSkillTabControl;

			control.SetSkills();
		}
	}

	/// <summary>
	/// Reads user, so it must follow OnViewPlayer; item_info is initialised before SetItemList
	/// selects the first item into it.
	/// </summary>
	private void ViewPlayerInfo() {
		string format = Util.LocalizedContentsString("FRIENDSINFORMATION");
		this.user_tip.Text = string.Format(format, this.user.character_name);

		this.user_information.IsVisible = true;
		this.item_info.Init();
		this.SetItemList();
	}

	/// <summary>
	/// Resetting select_item to null makes the next SetItemList select its first item again, and
	/// ClearItemList empties items so later Add calls find no keys already present.
	/// </summary>
	public void ClosePlayerInfo() {
		this.select_item = null;
		this.user_information.IsVisible = false;
		this.item_info.Clear();
		this.ClearItemList();
	}

	private void SetItemList() {
		GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/Item") as GameObject;

		// Dictionary.Add throws on a key already present, so this needs items emptied by
		// ClearItemList and no WearItemData repeated in wear_item.
		for(int length = this.user.wear_item.Count, i = 0; i < length; i++) {
			WearItemData data = this.user.wear_item[i];
			SecureSDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);

			dfControl item = this.item_list.AddPrefab(prefab);
			this.items.Add(data, item);

			for(int child_length = item.Controls.Count, j = 0; j < child_length; j++) {
				dfControl child = item.Controls[j];

				switch(child.name) {
					case "Icon":
						dfSprite icon = child as dfSprite;
						icon.SpriteName = item_data.IconName;
						break;
					case "Equip":
						child.IsVisible = false;
						break;
					case "Lock":
						child.IsVisible = false;
						break;
					case "Collected":
						child.IsVisible = false;
						break;
					case "Frame":
						child.IsVisible = false;
						break;
					case "Alram":
						child.IsVisible = false;
						break;
					case "Element":
						// Element and abnormal icons are named by placing the enum value between
						// "Icon_Stat_" and "Power".
						if(item_data.Lookup.ElementType == ElementType.None) {
							child.IsVisible = false;
						}
						else {
							dfSprite element = child as dfSprite;

							element.SpriteName = Util.AppendString("Icon_Stat_", item_data.Lookup.ElementType, "Power");
						}
						break;
					case "Abnormal":
						if(item_data.Lookup.AbnormalType == AbnormalType.None) {
							child.IsVisible = false;
						}
						else {
							dfSprite abnormal = child as dfSprite;

							abnormal.SpriteName = Util.AppendString("Icon_Stat_", item_data.Lookup.AbnormalType, "Power");
						}
						break;
					case "Background":
						dfSprite back = child as dfSprite;
						back.SpriteName = Util.GetItemGradeIcon(item_data.Grade);
						break;
					case "Name":
						dfLabel name = child as dfLabel;
						name.Text = Util.LocalizedNameString(item_data.Index.ToString());
						break;
					case "Grade":
						dfLabel grade = child as dfLabel;
						grade.Text = string.Format(Util.LocalizedContentsString("GRADE"), item_data.Grade);
						grade.Color = Util.GetItemGradeColor(item_data.Grade);
						break;
					case "Count":
						child.IsVisible = false;
						break;
				}
			}

			ButtonDataBinding binding = item.GetComponent<ButtonDataBinding>();
			binding.data = data;
			binding.binding = this.SelectItem<object>;

			// Only the first worn item is selected, because SelectItem sets select_item; the rest
			// have their Frame hidden, which the Frame case above has already done.
			if(this.select_item == null) {
				this.SelectItem<WearItemData>(data);
			}
			else {
				this.UnSelectItem(data);
			}
		}
	}

	/// <summary>
	/// Null means nothing was selected, as in the first SelectItem after ClosePlayerInfo; any other
	/// item must be in items or the indexer throws KeyNotFoundException.
	/// </summary>
	public void UnSelectItem(WearItemData item) {
		if(item != null) {
			dfControl child = this.items[item];

			for(int i = 0; i < child.Controls.Count; i++) {
				dfControl mold = child.Controls[i];

				if(mold.name == "Frame") {
					mold.IsVisible = false;
				}
			}
		}
	}

	/// <summary>
	/// Bound to each item row's button; hides the previous selection's Frame before switching, so
	/// at most one Frame is visible, then shows the item's details in item_info.
	/// </summary>
	public void SelectItem<T>(T data) {
		this.UnSelectItem(this.select_item);
		WearItemData target = data as WearItemData;
		this.select_item = target;

		dfControl child = this.items[target];

		for(int i = 0; i < child.Controls.Count; i++) {
			dfControl mold = child.Controls[i];

			if(mold.name == "Frame") {
				mold.IsVisible = true;
			}
		}

		this.item_info.SetInformation(target);
	}

	public void OpenCompensation() {
		this.compensation.IsVisible = true;
	}

	public void CloseCompensation() {
		this.compensation.IsVisible = false;
	}

	/// <summary>
	/// Clearing the dictionary together with the rows keeps items in step with the controls in
	/// item_list.
	/// </summary>
	private void ClearItemList() {
		this.items.Clear();

		Util.AllRemoveChildControl(this.item_list);
	}
}
