/*
 * Runs the camp scene: Awake covers the screen with an opaque fade and unloads resources, then
 * Start sets up labels, hints and locked buttons, spawns the equipped items and starts coroutines
 * for the fade-in, the hide countdown and server notices. At most one Section is open at a time,
 * held in `section` (the ViewSection overload hides the previous one before showing the next).
 * While none is open, Update turns a released click or touch into a raycast on the "picker" layer
 * and opens the Section that was hit. The static startSection carries the open section's type
 * across a trip to the game scene: GoToGame stores it and the next Start reopens it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;

public class CampMgr : MonoBehaviour 
{
	/// <summary>
	/// Start and Respawn give the spawner the currently equipped items before spawning; Despawn
	/// clears it.
	/// </summary>
	public DummySpawner spawner;
	public Transform altar;
	
	public dfLabel title;
	public dfLabel gold;
	public dfLabel gem;
	public dfLabel salvation;
	public dfLabel bone;
	public dfLabel level;
	public dfLabel percentage;
	public dfLabel hideTime;
	public dfProgressBar exp;
	public dfButton sns;
	
	public dfButton manufacture_btn;
	public dfButton bloodpact_btn;
	public dfButton friends_btn;
	public dfButton rec_btn;

	/// <summary>
	/// Badge sprites; SetAlram and the four *Alram methods set their visibility from player state
	/// and saved data.
	/// </summary>
	public dfSprite achievement_alram;
	public dfSprite post_alram;
	public dfSprite friend_alram;
	public dfSprite recipe_alram;
	
	/// <summary>
	/// First-time hint sprites; Start shows each only at one exact player level until its save tag
	/// exists, and the matching View method hides it again.
	/// </summary>
	public dfSprite quest_highlight;
	public dfSprite manufacture_highlight;
	public dfSprite inventory_highlight;
	public dfSprite friend_highlight;

	public ToastController toast_control;
	public EventToastController notice_toast;

	public dfSprite fade;

	public dfPanel achievementPanel;
	public dfPanel tooltipPanel;
	public dfLabel tooltip;
	public dfTweenFloat recAnim;

	public float dragThreshold = 100f;
	
	/// <summary>
	/// Achievements completed while the banner is already showing wait here; AchievementFade shows
	/// one per finished banner, in the order they arrived.
	/// </summary>
	private Queue<Achievement> complete_achievements = new Queue<Achievement>();
	
	/// <summary>
	/// Finds the scene's CampMgr on first access and caches it; if none exists it returns null and
	/// searches again on the next access.
	/// </summary>
	private static CampMgr m_Instance = null; public static CampMgr Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(CampMgr)) as CampMgr;
			}

			return m_Instance;
		}
	}

	/// <summary>
	/// Static so it survives the scene change; GoToGame stores the open section's type, Start
	/// reopens that section and clears it, and a first login sets it to the achievement section.
	/// </summary>
	public static Type startSection = null;
	
	/// <summary>
	/// Currently open section; null means the camp view itself is showing and Update accepts taps
	/// on scene objects.
	/// </summary>
	private Section section;
	public Section CurSection
	{
		get { return section; }
	}

	private GameObject toast_prefab;
	/// <summary>
	/// Messages put into this static queue are shown as toasts by EndFadeIn once the fade-in
	/// reaches half opacity.
	/// </summary>
	public static Queue<string> toasts = new Queue<string>();

	private void Awake()
	{
		// The fade starts opaque and interactive; FadeIn turns interactivity off at half opacity.
		fade.IsVisible = true;
		fade.Opacity = 1f;
		fade.IsInteractive = true;

		ResourcesMgr.UnLoadAll();
	}

	// Use this for initialization
	private void Start() 
	{
		SceneMgr.Instance.EndLoadingScene();

		Player.Instance.ClearQuests();

		// With SNS connected the sign-in button is destroyed and the field nulled; otherwise its
		// background sprite is set.
		if (GameCore.IsSNSConnected() == true)
		{
			if (sns != null)
			{
				Destroy(sns.gameObject);
				sns = null;
			}
		}
		else
		{
			sns.BackgroundSprite = "GooglePlus";
		}

		Util.SetVolume ();

		// Lights are only switched off here; nothing in this class switches them back on.
		if (GameCore.useLight == false)
		{
			Light[] lights = FindObjectsOfType<Light> ();
			for (int i = 0; i < lights.Length; i++)
			{
				lights [i].enabled = false;
			}
		}

		if (GameCore.useAnisotropic == true)
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
		}
		else
		{
			QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		}

		toast_prefab = ResourcesMgr.LoadResource("UI/Camp/ToastText") as GameObject;

		AudioController.PlayMusic("BGM_Camp_01");

		StartCoroutine (FadeIn (1f, 2f, EndFadeIn));

		SetAlram ();

		// Each hint matches an exact level, so a player already past it never sees it; for
		// example, a level 3 player never gets the inventory hint even without a saved
		// FIRSTINVENTORY tag.
		if (Player.Instance.Level == 1 && SaveDataMgr.ExistUserData("?tag=CLEARQUEST") == false)
		{
			quest_highlight.IsVisible = true;
		}
		else
		{
			quest_highlight.IsVisible = false;
		}

		if (Player.Instance.Level == 2 && SaveDataMgr.ExistUserData("?tag=FIRSTINVENTORY") == false)
		{
			inventory_highlight.IsVisible = true;
		}
		else
		{
			inventory_highlight.IsVisible = false;
		}

		if (Player.Instance.Level == 5 && SaveDataMgr.ExistUserData("?tag=FIRSTMANUFACTURE") == false)
		{
			manufacture_highlight.IsVisible = true;
		}
		else
		{
			manufacture_highlight.IsVisible = false;
		}

		if(GameCore.everyPlay == false)
		{
			rec_btn.IsVisible = false;
		}

		// Locked buttons are only greyed; their handlers still run and ViewManufacture and
		// ViewBloodPact check the level themselves and show a toast.
		if (Player.Instance.Level < 5)
		{
			manufacture_btn.FocusBackgroundColor = manufacture_btn.NormalBackgroundColor = Color.gray;
			manufacture_btn.FocusTextColor = manufacture_btn.TextColor = Color.gray;
		}

		if (Player.Instance.Level < 10)
		{
			bloodpact_btn.FocusBackgroundColor = bloodpact_btn.NormalBackgroundColor = Color.gray;
			bloodpact_btn.FocusTextColor = bloodpact_btn.TextColor = Color.gray;
		}
		
		// Friends stays greyed unless the player has or just got a friend, or key 20005 is in the
		// saved CLEARQUEST dictionary; ViewFriends applies the same tests.
		if (Player.Instance.have_friend == false && Player.Instance.new_friend == false)
		{
			Dictionary<int, int> d = null;

			SaveDataMgr.LoadUserDictionaryData<int, int> ("?tag=CLEARQUEST", out d);

			int data = 0;

			if (d == null || (d.TryGetValue (20005, out data) == false))
			{
				friends_btn.FocusBackgroundColor = friends_btn.NormalBackgroundColor = Color.gray;
				friends_btn.FocusTextColor = friends_btn.TextColor = Color.gray;
			}
		}

		StartCoroutine(CheckHideTime());

		// The Pact check below runs after this and takes priority over any stored startSection.
		if (Player.Instance.FirstLogin)
		{
			startSection = typeof(AchievementSection);
			AchievementSection section = FindObjectOfType<AchievementSection> ();
			TabController tab = section.panel.GetComponentInChildren<TabController> ();
			tab.StartTab = 1;
		}

		// A player at level 10 or more without a blood pact is always sent to the Pact section
		// first.
		if (Player.Instance.Level >= 10 && Player.Instance.BLOODPACT == false)
		{
			ViewSection (FindObjectOfType<Pact>());
		}
		else if (startSection != null)
		{
			ViewSection (FindObjectOfType(startSection) as Section);
			startSection = null;
		}
		
		spawner.SetItems (Player.Instance.InvenMgr.GetEquippedItemsData());
		spawner.Spawn ();

		StartCoroutine(VisibleNoticeToast());

		SetPlayerData ();
	}

	/// <summary>
	/// Without a blood pact it writes the plain label once; otherwise it refreshes the countdown
	/// every second until IsHiding turns false.
	/// </summary>
	private IEnumerator CheckHideTime()
	{
		if (Player.Instance.BLOODPACT == false)
		{
			hideTime.Text = Util.LocalizedNameString("HIDE");
			yield break;
		}
		
		while (true)
		{
			if (Player.Instance.IsHiding == false)
			{
				hideTime.Text = Util.LocalizedNameString("HIDE");
				break;
			}
			
			DisplayTime();
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// Remaining time is HideTime minus the current time, shown under the "HIDING" label on a
	/// second line.
	/// </summary>
	public void DisplayTime()
	{
		hideTime.Text = Util.AppendString(new object[] {
			Util.LocalizedNameString("HIDING"), '\n', 
				Util.ConvertSimpleTimeString(Player.Instance.HideTime - DateTime.Now) });
	}

	/// <summary>
	/// Drains the whole queue, so messages added while the scene loaded all appear together.
	/// </summary>
	private void EndFadeIn()
	{
		while (toasts.Count > 0)
			AddToast(toasts.Dequeue());
	}

	/// <summary>
	/// After the delay, opacity falls by deltaTime/duration each frame; with duration 2 it reaches
	/// 0.5 about one second in, which is when the callback runs once and the fade stops being
	/// interactive.
	/// </summary>
	private IEnumerator FadeIn(float delay, float duration, Action receive)
	{
		fade.Opacity = 1f;

		yield return new WaitForSeconds(delay);
		
		while (fade.Opacity > 0f)
		{
			fade.Opacity -= Time.deltaTime / duration;
			
			if (fade.Opacity <= 0.5f && receive != null)
			{
				fade.IsInteractive = false;

				receive();
				
				receive = null;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		// The last step can go below zero, so opacity is set to exactly 0 at the end.
		fade.Opacity = 0f;
	}
	
	/// <summary>
	/// Opacity rises from 0 by deltaTime/duration per frame and the loop breaks at 1 or above, so
	/// duration 1 takes about one second before the callback runs.
	/// </summary>
	public IEnumerator FadeOut(float delay, float duration, Action receive)
	{
		fade.Controls[0].IsVisible = true;

		fade.IsInteractive = true;

		fade.Opacity = 0f;
		
		while (true)
		{
			fade.Opacity += Time.deltaTime / duration;
			
			if (fade.Opacity >= 1f)
			{
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		if (receive != null)
		{
			receive();
		}
	}

	/// <summary>
	/// Taps are only handled while no section is open; the back button or Escape asks to quit
	/// unless a popup is already up.
	/// </summary>
	private void Update()
	{
		if (section == null)
		{
			Vector3 input = Vector3.zero;
			
			GetInput (out input);
			
			RaycastHit hitInfo;
			if (input != Vector3.zero && CheckRayCast(ref input, out hitInfo))
			{
				ViewSection(ref hitInfo);
			}
		}
		
		if (Input.GetKeyUp(KeyCode.Joystick1Button1) || Input.GetKeyUp (KeyCode.Escape))
		{
			if (PopupMgr.curPopup == null)
			{
				Popup popup = PopupMgr.AddPopup(PopupType.TWO, ApplicationQuit);
				
				popup.SetData("EXITGAME");
			}
		}
	}
	
	public void SetPlayerData()
	{
		gold.Text		= Util.ConvertNumberForm(Player.Instance.Gold);
		gem.Text		= Util.ConvertNumberForm(Player.Instance.Gem);
		salvation.Text	= Util.ConvertNumberForm(Player.Instance.RankPoint);
		bone.Text		= Util.ConvertNumberForm(Player.Instance.Bone);
		
		percentage.Text = Util.AppendString(new object[] { Mathf.FloorToInt(Player.Instance.LocalizedEXP * 100f), '%' });
		exp.Value		= Player.Instance.LocalizedEXP;
		level.Text		= Player.Instance.Level.ToString();
	}

	public void SetTitle(string title)
	{
		this.title.Text = Util.LocalizedNameString(title);
	}

	public void SetAlram()
	{
		AchievementAlram ();
		PostAlram ();
		FriendAlram ();
		RecipeAlram ();
	}

	/// <summary>
	/// A mouse release wins over touches; otherwise only the first touch counts, and only in its
	/// Ended phase. Vector3.zero stands for no input.
	/// </summary>
	private void GetInput(out Vector3 input)
	{
		input = Vector3.zero;

		if (Input.GetMouseButtonUp(0))
		{
			input = Input.mousePosition;
		}
		else if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);

			if (touch.phase == TouchPhase.Ended)
			{
				input = touch.position;
			}
		}
	}
	
	/// <summary>
	/// Returns false while any popup is open; otherwise casts a ray from the main camera through
	/// the screen point, 50 units long, against the "picker" layer only.
	/// </summary>
	private bool CheckRayCast(ref Vector3 input, out RaycastHit hitInfo)
	{
		if (PopupMgr.curPopup == null)
		{
			Ray ray = Camera.main.ScreenPointToRay(input);
			
			int layerMask = 1 << LayerMask.NameToLayer("picker");
			
			if( Physics.Raycast( ray, out hitInfo, 50f, layerMask ) )
			{
				return true;
			}

			return false;
		}
		
		hitInfo = new RaycastHit();
		
		return false;
	}
	
	/// <summary>
	/// Asking for the already-open section does nothing; otherwise the previous section is hidden
	/// before the new one becomes current and is shown.
	/// </summary>
	private void ViewSection(Section section)
	{
		if (this.section == section)
		{
			return;
		}

		if (this.section != null)
		{
			this.section.HideSection();
		}

		this.section = section;
		
		section.ViewSection();
	}
	
	/// <summary>
	/// The hit collider's own GameObject must carry the Section component; a hit without one is
	/// ignored.
	/// </summary>
	private void ViewSection(ref RaycastHit hitInfo)
	{
		Section section = hitInfo.collider.gameObject.GetComponent<Section>();
		
		if (section != null)
		{
			ViewSection(section);
		}
	}

	public void GameCenter()
	{
		Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnGameCenter);
		popup.SetData("WANTYOUGOOGLEPLAY");
	}

	private void OnGameCenter(bool is_ok)
	{
		if (is_ok == true)
		{
			SceneMgr.Instance.PushScene(SCENE_ID.Scene_Login);
		}
	}
	
	/// <summary>
	/// Resets the title, hides the current section and clears it so Update takes taps again; it
	/// also forces a garbage collection.
	/// </summary>
	public void HideSection()
	{
		System.GC.Collect();

		title.Text = Util.LocalizedNameString("CAMP");

		section.HideSection();
		
		section = null;
	}

	public void ViewAltar()
	{
		quest_highlight.IsVisible = false;

		ViewSection(FindObjectOfType<Altar>());
	}
	
	public void ViewBloodPact()
	{
		if (Player.Instance.Level < 10)
		{
			AddToast(string.Format(Util.LocalizedContentsString("NEEDLEVEL"), 10));
			return;
		}

		ViewSection(FindObjectOfType<Pact>());
	}
	
	/// <summary>
	/// Opens the barracks on the tab for the equipped weapon's item type.
	/// </summary>
	public void ViewBarracks()
	{
		SecureSDataItem data = Player.Instance.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);

		ViewBarracks(data.Type);
	}

	public void ViewBarracks(ItemType type)
	{
		// The value written is false, but Start only checks that the tag exists, so after this the
		// inventory hint never comes back.
		SaveDataMgr.WriteUserData<bool>("?tag=FIRSTINVENTORY", false);
		SaveDataMgr.SaveUserData();
		
		inventory_highlight.IsVisible = false;
		
		Barracks section = FindObjectOfType<Barracks>();
		section.SetStartTab(type);
		ViewSection(section);
	}
	
	public void ViewManufacture()
	{
		SecureSDataItem data = Player.Instance.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
		
		ViewManufacture(data.Type);
	}

	/// <summary>
	/// The level check comes first, so below level 5 no tag is written and only the toast appears.
	/// </summary>
	public void ViewManufacture(ItemType type)
	{
		if (Player.Instance.Level < 5)
		{
			AddToast(string.Format(Util.LocalizedContentsString("NEEDLEVEL"), 5));
			return;
		}
		
		SaveDataMgr.WriteUserData<bool>("?tag=FIRSTMANUFACTURE", false);
		SaveDataMgr.SaveUserData();
		
		manufacture_highlight.IsVisible = false;
		
		Manufacture section = FindObjectOfType<Manufacture>();
		section.SetStartTab(type);
		ViewSection(section);
	}
	
	/// <summary>
	/// Opens friends when quest 20005 is in the saved CLEARQUEST data or the player has or just got
	/// a friend. The second branch also clears new_friend. Otherwise a toast names that quest as
	/// the requirement.
	/// </summary>
	public void ViewFriends()
	{
		Dictionary<int, int> d = null;
		
		SaveDataMgr.LoadUserDictionaryData<int, int> ("?tag=CLEARQUEST", out d);
		
		int data = 0;
		
		if (d != null && (d.TryGetValue (20005, out data) == true))
		{
			SaveDataMgr.WriteUserData<bool>("?tag=FIRSTFRIENDS", false);
			SaveDataMgr.SaveUserData();
			
			friend_highlight.IsVisible = false;
			
			ViewSection(FindObjectOfType<FriendsSection>());
		}
		else if (Player.Instance.have_friend == true || Player.Instance.new_friend == true)
		{
			Player.Instance.new_friend = false;
			SaveDataMgr.WriteUserData<bool>("?tag=FIRSTFRIENDS", false);
			SaveDataMgr.SaveUserData();
			
			friend_highlight.IsVisible = false;
			
			ViewSection(FindObjectOfType<FriendsSection>());
		}
		else
		{
			AddToast(string.Format(Util.LocalizedContentsString("NEEDQUEST"), string.Format(Util.LocalizedNameString(((int)20005).ToString()), 1)));
		}
	}
	
	public void ViewPost()
	{
		ViewSection(FindObjectOfType<PostBox>());
	}
	
	public void ViewAchivement()
	{
		AchievementSection section = FindObjectOfType<AchievementSection>();
		
		section.panel.gameObject.SetActive(true);

		TabController tab = section.panel.GetComponentInChildren<TabController> ();
		tab.StartTab = 0;

		ViewSection(section);
	}
	
	/// <summary>
	/// Unlike the ViewSection overload, this skips the same-section check, so opening notices while
	/// they are open hides and shows them again.
	/// </summary>
	public void ViewNotice()
	{
		if (section != null)
		{
			section.HideSection();
		}
		
		section = FindObjectOfType<NoticeSection>();
		
		section.ViewSection();
	}
	
	/// <summary>
	/// The panel is activated before the lookup because GetComponentInChildren skips inactive
	/// objects by default; the gem shop opens on tab 0 and the box shop on tab 3.
	/// </summary>
	public void ViewGemShop()
	{
		Shop section = FindObjectOfType<Shop>();
		
		section.panel.gameObject.SetActive(true);
		
		TabController tab = section.panel.GetComponentInChildren<TabController> ();
		tab.StartTab = 0;
		
		ViewSection(section);
	}

	public void ViewBoxShop()
	{
		Shop section = FindObjectOfType<Shop>();
		
		section.panel.gameObject.SetActive(true);
		
		TabController tab = section.panel.GetComponentInChildren<TabController> ();
		tab.StartTab = 3;
		
		ViewSection(section);
	}

	public void ViewOption()
	{
		ViewSection(FindObjectOfType<Option>());
	}
	
	public void ViewGuide()
	{
		ViewSection(FindObjectOfType<GuideSection>());
	}

	/// <summary>
	/// Toggles recording; the record animation only plays if starting succeeded.
	/// </summary>
	public void EveryPlay()
	{
		if (GameCore.IsRecording())
		{
			recAnim.Reset ();
			recAnim.Stop ();

			GameCore.StopRecord (true);
		}
		else
		{
			if (GameCore.StartRecord ())
			{
				recAnim.Play ();
			}
		}
	}

	/// <summary>
	/// Remembers the open section so the camp reopens it on return, stops any recording, then fades
	/// out over one second before pushing the game scene.
	/// </summary>
	public void GoToGame()
	{
		startSection = CurSection.GetType();

		if (GameCore.IsRecording())
		{
			GameCore.StopRecord (false);
		}

		StartCoroutine (FadeOut (0f, 1f, OnGoToGame));
	}

	private void OnGoToGame()
	{
		SceneMgr.Instance.PushScene(SCENE_ID.Scene_Game, GameMgr.quest_data.Scene);
	}

	/// <summary>
	/// Builds a toast from the prefab inside the toast panel; a prefab without a label is removed
	/// from the panel and destroyed instead of queued.
	/// </summary>
	public void AddToast(string msg)
	{
		dfControl control = toast_control.panel.AddPrefab(toast_prefab);
		
		dfLabel label = control.gameObject.GetComponentInChildren<dfLabel>();
		
		if (label != null)
		{
			label.Text = msg;
			
			toast_control.AddToast(control);
		}
		else
		{
			toast_control.panel.RemoveControl(control);
			Destroy(control.gameObject);
		}
	}

	public void AchievementAlram()
	{
		AchievementMgr mgr = Player.Instance.AchievementMgr;

		if (mgr != null && mgr.GetCompleteAchievements ().Count > 0)
		{
			achievement_alram.IsVisible = true;
		}
		else
		{
			achievement_alram.IsVisible = false;
		}
	}

	public void PostAlram()
	{
		post_alram.IsVisible = Player.Instance.new_post;
	}

	/// <summary>
	/// The friend hint is only ever hidden here, when any of the three conditions holds; the badge
	/// simply mirrors new_friend.
	/// </summary>
	public void FriendAlram()
	{
		if (Player.Instance.have_friend == true || Player.Instance.new_friend == false || SaveDataMgr.ExistUserData("?tag=FIRSTFRIENDS") == true)
		{
			friend_highlight.IsVisible = false;
		}

		friend_alram.IsVisible = Player.Instance.new_friend;
	}

	public void RecipeAlram()
	{
		if (SystemDataMgr.Instance.RecipeMgr.FindNewOpenRecipe ().Count > 0)
		{
			recipe_alram.IsVisible = true;
		}
		else
		{
			recipe_alram.IsVisible = false;
		}
	}

	/// <summary>
	/// Looks up the control's Tooltip key; with no entry the panel is hidden. Otherwise the tooltip
	/// is placed right of the control, offset by the tooltip's height. If that passes the fixed UI
	/// width it flips to the left; for example, a control at x 900 and width 100 with a 200-wide
	/// tooltip and a width of 1136 gives 1200 ≥ 1136, so x becomes 700. If the new y plus the
	/// tooltip height is at or below 0, y becomes the control's y minus its height.
	/// </summary>
	public void ViewTooltip<T>(T data)
	{
		dfControl ctrl = (object)data as dfControl;
		
		SDataLocalize item = SystemDataMgr.Instance.LocalizeMgr.Find(ctrl.Tooltip);
		
		if (item != null)
		{
			tooltipPanel.IsVisible = true;
			tooltip.Text = item.Tooltip;
		}
		else
		{
			tooltipPanel.IsVisible = false;
			return;
		}
		
		Vector3 position = ctrl.GetAbsolutePosition();
		
		Vector3 newPosition = position + new Vector3(ctrl.Width, -tooltip.Height);
		
		if (newPosition.x + tooltip.Width >= ctrl.GUIManager.FixedWidth)
		{
			newPosition.x = position.x - tooltip.Width;
		}
		
		if (newPosition.y + tooltip.Height <= 0)
		{
			newPosition.y = position.y - ctrl.Height;
		}
		
		tooltip.RelativePosition = newPosition;
	}
	
	public void HideTooltip()
	{
		tooltipPanel.IsVisible = false;
	}

	/// <summary>
	/// Does nothing without a blood pact; otherwise it builds the popup's name, contents and a
	/// price line with the gem icon and the buy price of item 96005, and a confirm goes to
	/// StartHide.
	/// </summary>
	public void HideBloodPact()
	{
		if (Player.Instance.BLOODPACT == false)
		{
			return;
		}

		SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find("STARTHIDE");
		
		SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(96005);
		
		string[] text = new string[3];
		text[0] = local.Name;
		text[1] = local.Contents;
		text[2] = Util.AppendString(new object[] { local.Name, '\n', Util.SpriteMarkup("Icon_Gem"), item.BuyPrice });
		
		Popup popup = PopupMgr.AddPopup(PopupType.USEGEM, StartHide);
		popup.SetData(text);
	}

	/// <summary>
	/// Only one banner shows at a time; later calls queue. The template is chosen by type (Event,
	/// Daily, or the category name), and the name key is "Index_Grade", so index 3 and grade 2 look
	/// up "3_2".
	/// </summary>
	public void AchievementComplete(Achievement achievement)
	{
		if (!achievementPanel.IsVisible)
		{
			dfLabel label = achievementPanel.GetComponentInChildren<dfLabel>();
			
			if (achievement.AchievementType == AchievementType.Event)
			{
				label.Text = string.Format(Util.LocalizedContentsString("EVENT"), Util.LocalizedNameString(Util.AppendString(new object[] { achievement.Index, '_', achievement.Grade })));
			}
			else if (achievement.AchievementType == AchievementType.Daily)
			{
				label.Text = string.Format(Util.LocalizedContentsString("DAILY"), Util.LocalizedNameString(Util.AppendString(new object[] { achievement.Index, '_', achievement.Grade })));
			}
			else
			{
				label.Text = string.Format(Util.LocalizedContentsString(achievement.GetCategory().ToString()), Util.LocalizedNameString(Util.AppendString(new object[] { achievement.Index, '_', achievement.Grade })));
			}
			
			achievementPanel.BringToFront();
			achievementPanel.Opacity = 0f;
			achievementPanel.IsVisible = true;

			StartCoroutine(AchievementFade());
		}
		else
		{
			complete_achievements.Enqueue(achievement);
		}
	}

	/// <summary>
	/// Fades in at 2 per second (about half a second), holds one second, fades out the same way,
	/// hides the panel, then shows the next queued achievement, which restarts this coroutine.
	/// </summary>
	private IEnumerator AchievementFade()
	{
		while (achievementPanel.Opacity < 1f)
		{
			yield return new WaitForEndOfFrame();
			achievementPanel.Opacity += Time.deltaTime * 2f;
		}
		
		yield return new WaitForSeconds(1f);
		
		while (achievementPanel.Opacity > 0f)
		{
			yield return new WaitForEndOfFrame();
			achievementPanel.Opacity -= Time.deltaTime * 2f;
		}
		
		achievementPanel.IsVisible = false;

		if (complete_achievements.Count > 0)
		{
			AchievementComplete(complete_achievements.Dequeue());
		}
	}

	/// <summary>
	/// On confirm the hide request is sent; OnHide takes the reply's reg_date as the new HideTime,
	/// refreshes the labels and restarts the countdown.
	/// </summary>
	private void StartHide(bool is_ok)
	{
		if (is_ok == true)
		{
			WebController.Instance.Hide(OnHide<object>);
		}
	}
	
	private void OnHide<T>(T data)
	{
		Res_BloodPactHide hide = (object)data as Res_BloodPactHide;
		
		Player.Instance.HideTime = hide.reg_date;
		
		SetPlayerData();

		StartCoroutine(CheckHideTime());
	}

	/// <summary>
	/// Polls every second; the count is read up front, so one pass drains only the messages present
	/// at its start. Each message is split on newlines into the lines of one toast.
	/// </summary>
	private IEnumerator VisibleNoticeToast()
	{
		while (true)
		{
			Queue<WebController.ServerMessage> notices = WebController.Instance.Notice;
			
			if (notices != null && notices.Count > 0)
			{
				int length = notices.Count;
				
				for (int i = 0; i < length; ++i)
				{
					WebController.ServerMessage msg = notices.Dequeue();
					string[] messages = msg.message.Split('\n');
					
					notice_toast.AddToast(messages);
				}
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}

	public void Despawn()
	{
		spawner.Despawn ();
	}

	/// <summary>
	/// Takes the equipment again before spawning, so changes made in a section show up.
	/// </summary>
	public void Respawn()
	{
		spawner.SetItems (Player.Instance.InvenMgr.GetEquippedItemsData());
		spawner.Spawn();
	}

	/// <summary>
	/// Quits only when the popup is confirmed.
	/// </summary>
	private void ApplicationQuit(bool is_ok)
	{
		if (is_ok == true)
		{
			Application.Quit();
		}
	}
}
