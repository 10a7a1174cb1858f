/*
 * Runs the mailbox section. It fetches the post list on Init and builds one row per post, and the
 * player can claim attachments, start a revenge salvation from a post, or inspect the character a
 * post names. Server replies arrive through callbacks that rebuild the list or open the character
 * panel. Row buttons carry their PostData through ButtonDataBinding, and the pressed post is kept
 * in the post field for the follow-up request. The character panel maps each worn item to its row
 * in items, and select_item tracks the row whose frame is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ES2Types;
using BMNet;

public class PostBox : Section 
{
	public dfScrollPanel post_list;
	public dfButton all_receive;
	public dfTabstrip infoTabStrip;
	public dfScrollPanel item_list;
	public ItemInformation item_info;
	public dfLabel user_tip;
	public dfPanel user_information;

	private PostData post;
	private OtherCharacterData user;
	private WearItemData select_item;
	private SDataQuest cur_quest;
	
	private GameObject post_prefab;
	private GameObject corrupt_prefab;
	private GameObject revenge_prefab;
	private Dictionary<WearItemData, dfControl> items = new Dictionary<WearItemData, dfControl>();
	
	public UnityEngine.Color32 select_color = Color.white;
	public UnityEngine.Color32 unselect_color = Color.gray;

	public OtherCharacterData User { get { return user; } }
	
	protected override void Init()
	{
		base.Init();
		
		this.post_prefab = ResourcesMgr.LoadResource("UI/Camp/PostList") as GameObject;
		this.corrupt_prefab = ResourcesMgr.LoadResource("UI/Camp/PostForCorrupt") as GameObject;
		this.revenge_prefab = ResourcesMgr.LoadResource("UI/Camp/PostForRevenge") as GameObject;

		// The list arrives later through OnGetPostList, and the receive-all button stays disabled
		// until then; the new-post flag and the camp alarm are updated at once.
		WebController.Instance.GetPostList(this.OnGetPostList);
		Player.Instance.new_post = false;
		CampMgr.Instance.SetAlram();

		this.all_receive.IsEnabled = false;
	}
	
	protected override void SetTitle()
	{
		CampMgr.Instance.SetTitle("POSTBOX");
	}
	
	private void OnGetPostList<T>(T data)
	{
		var res_list = data as Res_PostList;
		this.SetList(res_list.post_list);
	}
	
	/// <summary>
	/// 	등록된 게시물들을 보여줌.
	/// </summary>
	/// <param name='posts'>
	/// 등록된 게시물들 리스트.
	/// </param>
	private void SetList(List<PostData> posts)
	{
		// The whole list is rebuilt on every call. The receive-all button is only ever turned on
		// here, so an empty list leaves it in its current state.
		this.post_list.AllRemoveChildControl();
		if (posts.Count > 0)
		{
			this.all_receive.IsEnabled = true;
		}
		for (int i = 0, cnt = posts.Count; i < cnt; ++i)
		{
			var cur_post = posts[i];
			GameObject prefab = null;
			// Corrupt and REVENGEQUEST_CHALLENGE_FAIL posts use their own row layouts, and every
			// other type uses the plain post row. Each layout fills only the named children it
			// contains.
			switch ((PostSendType)cur_post.post_type)
			{
			case PostSendType.Corrupt:
				prefab = this.corrupt_prefab;
				break;
			case PostSendType.REVENGEQUEST_CHALLENGE_FAIL:
				prefab = this.revenge_prefab;
				break;
			default:
				prefab = this.post_prefab;
				break;
			}
			var anchor = this.post_list.AddPrefab(prefab);
			for (int j = 0, control_cnt = anchor.Controls.Count; j < control_cnt; ++j)
			{
				var control = anchor.Controls[j];
				switch (control.name)
				{
				case "Name":
				{
					var label = control as dfLabel;
					// The post type's enum name, prefixed with "Post", is the localization key,
					// and the text it returns is a format string that takes the target character's
					// name.
					var str = Enum.GetName(typeof(PostSendType), (int)cur_post.post_type);
					str = Util.LocalizedContentsString(Util.AppendString("Post", str));
					label.Text = string.Format(str, cur_post.target_character_name);
					break;
				}
				case "Count":
				{
					var label = control as dfLabel;
					// The attachment label is the localized, uppercased PostAttachType name, then
					// a space, then the localized COUNT format filled with the item count.
					label.Text = Util.AppendString(Util.LocalizedNameString(Enum.GetName(typeof(PostAttachType), (int)cur_post.attach_type).ToUpper()), ' ', string.Format(Util.LocalizedContentsString("COUNT"), cur_post.attach_item_count));
					break;
				}
				case "Time":
				{
					var label = control as dfLabel;
					// reg_date is turned into local time so it can be subtracted from
					// DateTime.Now, and the span becomes a relative-time string.
					label.Text = Util.ConvertTimesAgoString(DateTime.Now - cur_post.reg_date.ToLocalTime());
					break;
				}
				case "Receive":
				{
					var binder = control.GetComponent<ButtonDataBinding>();
					binder.data = cur_post;
					binder.binding = this.ReceivePost;
					break;	
				}
				case "Info":
				{
					var binder = control.GetComponent<ButtonDataBinding>();
					binder.data = cur_post;
					binder.binding = this.ViewPlayer;
					break;
				}
				case "Revenge":
				{
					var binder = control.GetComponent<ButtonDataBinding>();
					binder.data = cur_post;
					binder.binding = this.StartSalvation;
					break;
				}
				case "Icon":
				{
					var icon = control as dfSprite;
					icon.SpriteName = Util.AppendString("Icon_", Enum.GetName(typeof(PostAttachType), (int)cur_post.attach_type));		
					break;
				}
				}
			}
		}
	}
	
	/// <summary>
	/// 	전체 수령.
	/// </summary>
	public void ReceivePostAll()
	{
		// Passing true with no post asks the server to claim every post; the reply goes through
		// the same handler as a single claim.
		WebController.Instance.ReceivePost(true, null, this.OnReceivePost);
	}
	
	/// <summary>
	/// 	보상 받기.
	/// </summary>
	private void ReceivePost<T>(T data)
	{
		this.post = data as PostData;
		WebController.Instance.ReceivePost(false, this.post, this.OnReceivePost);
	}
	
	/// <summary>
	/// 	보상받기 응답.
	/// </summary>
	private void OnReceivePost<T>(T data)
	{
		// Refreshes player data and shows a reward toast whose format slot is filled with an empty
		// string, then rebuilds the list from the post list in the reply.
		CampMgr.Instance.SetPlayerData();
		CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("GETREWARD"), string.Empty));
		var res = data as Res_PostAttachReceive;
		this.SetList(res.post_list);
	}
	
	private void StartSalvation<T>(T data)
	{
		// The post is kept in a field because OnStartSalvation, which may be reached later through
		// the hiding popup, reads its serial numbers.
		this.post = data as PostData;
		if (Player.Instance.IsHiding)
		{
			var popup = PopupMgr.AddPopup(PopupType.CLOSE, OnStartSalvation);
			popup.SetData<string>("CANCELHIDE");
		}
		else
		{
			this.OnStartSalvation(true);
		}
	}

	private void OnStartSalvation(bool is_ok)
	{
		if (is_ok)
		{
			var quest_index = 0;
			// Integer Random.Range excludes 29903, so the index is 29900, 29901 or 29902. Unlike
			// the blood pact path, this request sends PlayLevel plus the post's and the target
			// character's serial numbers.
			quest_index = UnityEngine.Random.Range(29900, 29903);
			
			this.cur_quest = SystemDataMgr.Instance.QuestMgr.Find(Util.AppendString(quest_index, 1));
			WebController.Instance.CreateSalvation(this.cur_quest.Index, this.cur_quest.PlayLevel, 11, 0, this.post.post_sn, this.post.target_character_sn, this.OnCreateSalvation);
		}
	}
	
	/// <summary>
	/// 	구원 시작.
	/// </summary>
	private void OnCreateSalvation<T>(T data)
	{
		var res_match = data as Res_BloodPactMatchStart;
		GameMgr.quest_data = this.cur_quest;
		GameMgr.salvation = res_match;
		CampMgr.Instance.GoToGame();
	}
	
	private void ViewPlayer<T>(T data)
	{
		this.post = data as PostData;
		WebController.Instance.GetFriendsInfo(this.post.target_character_sn, this.OnViewPlayer);
	}
	
	private void OnViewPlayer<T>(T data)
	{
		var res = data as Res_GetOtherCharacterData;
		this.user = res.character_data;
		this.ViewPlayerInfo();
	}
	
	public void SetInformation()
	{
		// Refreshes the selected tab page of the info strip. Only the exact runtime type is
		// compared, so a subclass of these tabs matches no branch and is left as it is.
		var app = this.infoTabStrip.TabPages.Controls[this.infoTabStrip.SelectedIndex].GetComponent<TabControl>();
		var type = app.GetType();
		if (type == typeof(RevengePreviewTabControl))
		{
			var control = app as RevengePreviewTabControl;
			control.Respawn();
		}
		else if (type == typeof(RevengeCharacterInfoTabControl))
		{
			var control = app as RevengeCharacterInfoTabControl;
			control.SetInformation();
		}
		else if (type == typeof(RevengeSkillTabControl))
		{
			var control = app as RevengeSkillTabControl;
			control.SetSkills();
		}
	}
	
	private void ViewPlayerInfo()
	{
		var tip = Util.LocalizedContentsString("FRIENDSINFORMATION");
		this.user_tip.Text = string.Format(tip, this.user.character_name);
		this.user_information.IsVisible = true;
		// item_info is initialized first, because building the list selects the first item and
		// writes into item_info.
		this.item_info.Init();
		this.SetItemList();
	}
	
	public void ClosePlayerInfo()
	{
		// Resetting select_item makes the next panel that opens select its first item again.
		this.select_item = null;
		this.user_information.IsVisible = false;
		this.item_info.Clear();
		this.ClearItemList();
	}
	
	private void SetItemList()
	{
		var item_prefab = ResourcesMgr.LoadResource("UI/Camp/Item") as GameObject;
		// Each worn item becomes one row. Dictionary.Add throws if the same item object is already
		// a key, so ClearItemList must run between panels.
		for (int i = 0, cnt = this.user.wear_item.Count; i < cnt; ++i)
		{
			var wear_item = this.user.wear_item[i];
			var secure_item = SystemDataMgr.Instance.ItemMgr.Find(wear_item.item_index);
			var anchor = this.item_list.AddPrefab(item_prefab);
			this.items.Add(wear_item, anchor);
			for (int j = 0, control_cnt = anchor.Controls.Count; j < control_cnt; ++j)
			{
				var control = anchor.Controls[j];
				switch (control.name)
				{
				case "Icon":
				{
					var texture = control as dfSprite;
					texture.SpriteName = secure_item.IconName;
					break;
				}
				// Overlays used only by the inventory are hidden. Frame is shown again only on the
				// selected row.
				case "Equip":
				{
					control.IsVisible = false;
					break;
				}
				case "Lock":
				{
					control.IsVisible = false;
					break;
				}
				case "Collected":
				{
					control.IsVisible = false;
					break;
				}
				case "Frame":
				{
					control.IsVisible = false;
					break;
				}
				case "Alram":
				{
					control.IsVisible = false;
					break;
				}
				case "Element":
				{
					// Element and abnormal badges appear only when the item has that type; the
					// sprite name is Icon_Stat_, then the type, then Power.
					if (secure_item.Lookup.ElementType == ElementType.None)
					{
						control.IsVisible = false;
					}
					else 
					{
						var element = control as dfSprite;
						element.SpriteName = Util.AppendString("Icon_Stat_", secure_item.Lookup.ElementType, "Power");
					}
					break;
				}
				case "Abnormal":
				{
					if (secure_item.Lookup.AbnormalType == AbnormalType.None)
					{
						control.IsVisible = false;
					}
					else
					{
						var abnormal = control as dfSprite;
						abnormal.SpriteName = Util.AppendString("Icon_Stat_", secure_item.Lookup.AbnormalType, "Power");
					}
					break;
				}
				case "Background":
				{
					var background = control as dfSprite;
					background.SpriteName = Util.GetItemGradeIcon(secure_item.Grade);
					break;
				}
				case "Name":
				{
					var label = control as dfLabel;
					label.Text = Util.LocalizedNameString(secure_item.Index.ToString());
					break;
				}
				case "Grade":
				{
					var label = control as dfLabel;
					label.Text = string.Format(Util.LocalizedContentsString("GRADE"), secure_item.Grade);
					label.Color = Util.GetItemGradeColor(secure_item.Grade);
					break;
				}
				case "Count":
				{
					control.IsVisible = false;
					break;
				}
				}
			}
			var binder = anchor.GetComponent<ButtonDataBinding>();
			binder.data = wear_item;
			binder.binding = this.SelectItem;
			// The first row selects itself while select_item is still null, and every later row
			// finds it set and just has its frame hidden. With three items, only the first shows a
			// frame and fills item_info.
			if (this.select_item == null)
			{
				this.SelectItem(wear_item);
			}
			else 
			{
				this.UnSelectItem(wear_item);
			}
		}
	}

	private void UnSelectItem(WearItemData item) 
	{
		if (item != null)
		{
			var anchor = this.items[item];
			for (int i = 0; i < anchor.Controls.Count; ++i)
			{
				var control = anchor.Controls[i];
				if (control.name == "Frame")
				{
					control.IsVisible = false;
				}
			}	
		}
	}
	
	private void SelectItem(object data)
	{
		// The previous selection's frame is hidden first, so at most one row shows a frame; a null
		// previous selection is skipped.
		this.UnSelectItem(this.select_item);
		var item = data as WearItemData;
		this.select_item = item;
		var anchor = this.items[item];
		for (int i = 0; i < anchor.Controls.Count; ++i)
		{
			var control = anchor.Controls[i];
			if (control.name == "Frame")
			{
				control.IsVisible = true;
			}
		}
		this.item_info.SetInformation(item);
	}
	
	private void ClearItemList()
	{
		this.items.Clear();
		this.item_list.AllRemoveChildControl();
	}
	
	protected override void Clear()
	{
		this.post_list.AllRemoveChildControl();
	}
}
