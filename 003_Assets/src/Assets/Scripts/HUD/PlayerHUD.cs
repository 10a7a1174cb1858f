/*
 * Runs the in-game HUD as a scene singleton. Awake starts with an opaque fade and picks the HUD
 * layout. Start then hooks up the aim camera, the toast prefab and the notice polling. Other code
 * registers widgets and gauges through the Set* and Init* methods. It then drives HP bars,
 * cooltimes, buffs, pickers, toasts, the pause menu and fades through the public methods. Update
 * polls the player's HP and stamina each frame once InitPlayerGauge has stored a player. Most
 * state lives in dictionaries keyed by controller or command, plus queues for pooled monster
 * gauges and pending achievements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using KGFUtils.Settings;
using BMNet;

public class PlayerHUD : MonoBehaviour
{
	public dfPanel hud;

	public dfPanel touchHUD;

	public dfPanel keyHUD;

	public dfSprite fade;

	public dfPanel achievementPanel;

	public dfPanel menu;

	public dfPanel drop_items;

	public dfTextureSprite minimap;

	public dfPanel information;

	public ToastController bossHPList;

	public dfProgressBar hp;

	public dfProgressBar st;

	public dfSprite st_highlight;

	public dfFollowObject aim;

	public dfScrollPanel comrades;

	public dfLabel timer;

	public dfControl bone;

	public dfLabel bone_count;

	public ToastController toast;

	public EventToastController event_toast;

	public EventToastController notice_toast;

	public dfSprite minimap_toggle;

	public dfButton rec_btn;

	public dfTweenFloat recAnim;

	public Camera uiCamera;

	public dfGUIManager uiMgr;

	PlayerController player;

	dfButton picker_button;

	dfLabel picker_bone;

	dfLabel potion_count;

	GameObject toast_prefab;

	static PlayerHUD m_Instance = null;

	/// <summary>
	/// Falls back to a scene search when no instance is cached. Start re-caches it and OnDestroy
	/// clears it, so a destroyed HUD is not returned.
	/// </summary>
	public static PlayerHUD Instance {
		get {
			if(m_Instance == null) {
				m_Instance = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;
			}
			return m_Instance;
		}
	}

	Picker cur_picker;

	bool use_highlight = false;

	GameMgr gm;

	void Awake()
	{
		// The fade starts fully opaque and interactive, so the screen is black and blocks input
		// until a FadeIn coroutine clears it.
		this.fade.IsVisible = true;
		this.fade.Opacity = 1;
		this.fade.IsInteractive = true;

		this.VisibleHUD();

		gm = Util.GetGameManager();
	}

	// Use this for initialization
	void Start()
	{
		SceneMgr.Instance.EndLoadingScene();

		// Reassigned here even if Instance was read earlier, so the cached reference points at a
		// live component.
		m_Instance = FindObjectOfType(typeof(PlayerHUD)) as PlayerHUD;

		aim.mainCamera = Camera.main;
		CancelAim();

		toast_prefab = ResourcesMgr.LoadResource("UI/HUD/ToastText") as GameObject;

		// The record button is shown only when GameCore reports recording support.
		if(!GameCore.everyPlay) {
			this.rec_btn.IsVisible = false;
		}

		this.timer.IsInteractive = false;

		// Server notices are polled only when GameCore is initialized.
		if(GameCore.IsInitialized) {
			this.StartCoroutine(this.VisibleNoticeToast());
		} 
	}

	void OnDestroy()
	{
		m_Instance = null;
	}

	#region --------- Caching Panel

	/// <summary>
	/// Must be called before Update shows any HP or ST values. Bar widths grow with the skill
	/// values, scaled by 0.0001: a skill value of 1000 gives 550 × 1.1 = 605.
	/// </summary>
	public void InitPlayerGauge(PlayerController player)
	{
		this.player = player;

		this.hp.Width = 550f * (1f + (player.Ability.GetSkillValue(SkillType.AddMaxHP) * 0.0001f));
		// The stamina highlight gets the same width as the stamina bar so it overlays it exactly.
		this.st.Width = this.st_highlight.Width = 550f * (1f + (player.Ability.GetSkillValue(SkillType.AddMaxST) * 0.0001f));
	}

	/// <summary>
	/// Only one picker is shown at a time. If the button is already visible, the new picker is
	/// rejected with false and the first one stays current.
	/// </summary>
	public bool VisiblePicker(Picker picker)
	{
		if(!this.picker_button.IsVisible) {
			this.picker_button.IsVisible = true;
			this.cur_picker = picker;

			return true;
		}

		return false;
	}

	void RefreshBoneCount()
	{
		this.bone.IsVisible = true;
		this.bone_count.Text = Util.ConvertNumberForm(Player.Instance.Bone);
	}

	void HideBoneCount()
	{
		this.bone.IsVisible = false;
	}

	/// <summary>
	/// Shows the price of the item at a fixed index next to the picker, plus the player's current
	/// bone total.
	/// </summary>
	public void VisibleSummonBone()
	{
		this.picker_bone.IsVisible = true;
		this.picker_bone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), SystemDataMgr.Instance.ItemMgr.Find(96001).BuyPrice);

		RefreshBoneCount();
	}

	public void VisibleBuffBone()
	{
		this.picker_bone.IsVisible = true;
		this.picker_bone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), SystemDataMgr.Instance.ItemMgr.Find(96000).BuyPrice);

		RefreshBoneCount();
	}

	public void HideBone()
	{
		this.picker_bone.IsVisible = false;

		HideBoneCount();
	}

	public void HidePicker(Picker picker)
	{
		this.picker_button.IsVisible = false;
		cur_picker = null;

		HideBone();
	}

	/// <summary>
	/// Forwards to whichever picker VisiblePicker last accepted.
	/// </summary>
	public void OnTriggerHit()
	{
		cur_picker.OnTriggerHit();
	}

	/// <summary>
	/// Does nothing while the toast controller is inactive. A prefab instance without a label is
	/// removed and destroyed instead of being queued.
	/// </summary>
	public void AddToast(string text)
	{
		if(toast.gameObject.activeSelf) {
			dfControl toast = this.toast.panel.AddPrefab(toast_prefab);

			dfLabel lb = toast.gameObject.GetComponentInChildren<dfLabel>();
			if(lb != null) {
				lb.Text = text;
				this.toast.AddToast(toast);
			} else {
				this.toast.panel.RemoveControl(toast);
				Destroy(toast.gameObject);
			}
		}
	}

	public void ClearToast()
	{
		if(toast.gameObject.activeSelf) {
			toast.Clear();
		}
	}

	public void AddEventToast(string[] messages)
	{
		event_toast.AddToast(messages);
	}

	public void RemoveEventToast()
	{
		event_toast.CancelToast();
	}

	/// <summary>
	/// Monster gauges are pooled: RemoveHP hides a gauge and puts it in gauge_queue, and UpdateHP
	/// reuses it before loading a new prefab.
	/// </summary>
	Dictionary<MoveController, MonsterGauge> monster_gauges = new Dictionary<MoveController, MonsterGauge>();
	Queue<MonsterGauge> gauge_queue = new Queue<MonsterGauge>();

	Dictionary<MoveController, BossGauge> boss_gauges = new Dictionary<MoveController, BossGauge>();

	Dictionary<MoveController, ComradeGauge> comrade_gauges = new Dictionary<MoveController, ComradeGauge>();

	/// <summary>
	/// Bosses get at most one gauge each, guarded by ContainsKey. The comrade and actor branches
	/// call Dictionary.Add directly, which throws if the controller already has a gauge.
	/// </summary>
	public void InitHP(MoveController controller)
	{
		if(controller is BossController) {
			if(!boss_gauges.ContainsKey(controller)) {
				GameObject HP_prefab = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;

				dfControl info = this.bossHPList.panel.AddPrefab(HP_prefab);
				this.bossHPList.AddToast(info);

				BossGauge gauge = info.GetComponent<BossGauge>();
				BossController boss = controller as BossController;
				this.boss_gauges.Add(controller, gauge);
				gauge.InitGauge(boss);

				// The prefab's children are matched by name: "Name" gets the localized monster
				// name and "Damage" is hidden.
				int length = info.Controls.Count;
				for(int i = 0; i < length; i ++) {
					dfControl child = info.Controls[i];
					switch(child.name) 
					{
					case "Name":
						{
							dfLabel lb = child as dfLabel;
							lb.Text = Util.LocalizedNameString(boss.MonsterIndex.ToString());
						}
						break;
					case "Damage":
						{
							child.IsVisible = false;
						}
						break;
					}
				}
			}
		} else if(controller is ComradeController) {
			ComradeController comrade = controller as ComradeController;
			if(comrade != null) {
				GameObject overlay_prefab = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
				dfControl overlay = this.comrades.AddPrefab(overlay_prefab);

				ComradeGauge gauge = overlay.GetComponent<ComradeGauge>();
				gauge.InitGauge(comrade.Comrade_Name, comrade);

				comrade_gauges.Add(comrade, gauge);
			}
		} else if(controller is ActorController) {
			ActorController actor = controller as ActorController;
			// Actors share the comrade HP prefab and the comrade_gauges dictionary.
			GameObject overlay_prefab = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
			dfControl overlay = this.comrades.AddPrefab(overlay_prefab);

			ComradeGauge gauge = overlay.GetComponent<ComradeGauge>();
			gauge.InitGauge(actor.Actor_Name, actor);

			comrade_gauges.Add(actor, gauge);
		}
	}

	/// <summary>
	/// Boss, comrade and actor gauges must have been created by InitHP, or the update is ignored.
	/// Monster gauges are instead created on the first update that hits a living monster.
	/// </summary>
	public void UpdateHP(MoveController controller, Affect_Damage affect)
	{
		if(controller is BossController) {
			BossGauge gauge = null;

			if(boss_gauges.TryGetValue(controller, out gauge)) {
				gauge.UpdateGauge(affect);
			}
		} else if(controller is ComradeController) {
			ComradeController comrade = controller as ComradeController;
			ComradeGauge gauge = null;

			if(comrade_gauges.TryGetValue(comrade, out gauge)) {
				gauge.UpdateGauge(affect);
			}
		} else if(controller is ActorController) {
			ActorController actor = controller as ActorController;
			ComradeGauge gauge = null;

			if(comrade_gauges.TryGetValue(actor, out gauge)) {
				gauge.UpdateGauge(affect);
			}
		} else if(controller is MonsterController) {
			// Dead monsters never get a new gauge. An update arriving after death is dropped.
			if(controller.HP.IsAlive) {
				MonsterGauge gauge = null;

				if(!monster_gauges.TryGetValue(controller, out gauge)) {
					if(gauge_queue.Count > 0) {
						// A pooled gauge was deactivated in RemoveHP, so it must be reactivated
						// before reuse.
						gauge = gauge_queue.Dequeue();
						gauge.gameObject.SetActive(true);
					} else {
						GameObject overlay_prefab = ResourcesMgr.LoadResource("UI/HUD/MonsterHP") as GameObject;
						dfControl overlay = information.AddPrefab(overlay_prefab);

						gauge = overlay.GetComponent<MonsterGauge>();
					}

					// InitGauge runs on every assignment, so a recycled gauge is rebound to the
					// new monster before its first update.
					gauge.InitGauge(controller as MonsterController);
					monster_gauges.Add(controller, gauge);
				}

				gauge.UpdateGauge(affect);
			}
		}
	}

	public void RemoveHP(MoveController controller)
	{
		if(controller is BossController) {
			BossGauge gauge = null;

			if(boss_gauges.TryGetValue(controller, out gauge)) {
				// A boss gauge is removed from the toast list through its gauge control. Comrade
				// and actor gauges are only deactivated and never pooled.
				this.bossHPList.RemoveToast(gauge.gauge);
				this.boss_gauges.Remove(controller);
			}
		} else if(controller is ComradeController) {
			ComradeController comrade = controller as ComradeController;
			ComradeGauge gauge = null;

			if(comrade_gauges.TryGetValue(comrade, out gauge)) {
				gauge.gameObject.SetActive(false);
				comrade_gauges.Remove(comrade);
			}
		} else if(controller is ActorController) {
			ComradeGauge gauge = null;

			if (comrade_gauges.TryGetValue (controller, out gauge)) {
				gauge.gameObject.SetActive(false);
				comrade_gauges.Remove(controller);
			}
		} else {
			MonsterController monster = controller as MonsterController;
			if(monster != null) {
				MonsterGauge gauge = null;

				if(monster_gauges.TryGetValue(controller, out gauge)) {
					// Monster gauges go back to the pool rather than being destroyed.
					gauge_queue.Enqueue(gauge);
					gauge.gameObject.SetActive(false);
					monster_gauges.Remove(controller);
				}
			}
		}
	}

	/// <summary>
	/// The target must have a descendant named "Center", found recursively, for the aim marker to
	/// follow. SendMessage uses DontRequireReceiver, so a marker without a Play handler causes no
	/// error.
	/// </summary>
	public void SetAim(GameObject target)
	{
		CancelAim();

		aim.gameObject.SetActive(true);
		Transform Center = Util.FindRecursively(target.transform, "Center");
		aim.attach = Center.gameObject;
		aim.offset = Vector3.zero;
		aim.enabled = true;
		aim.gameObject.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
	}

	public void CancelAim()
	{
		aim.enabled = false;
		aim.gameObject.SetActive(false);
	}

	/// <summary>
	/// Toggles minimap visibility and switches the toggle sprite to match.
	/// </summary>
	public void CloseMinimap()
	{
		minimap.IsVisible = !minimap.IsVisible;
		if(minimap.IsVisible) {
			minimap_toggle.SpriteName = "MinimapOn";
		} else {
			minimap_toggle.SpriteName = "MinimapOff";
		}
	}

	#endregion


	#region --------- Portion

	/// <summary>
	/// The server request is sent only when GameCore is initialized and the game is in Play or
	/// Pause. The toast is added in every case.
	/// </summary>
	public void UsePotion()
	{
		if(GameCore.IsInitialized) {
			switch(gm.CurProcess) 
			{
			case GameMgr.GameProcess.Play:
			case GameMgr.GameProcess.Pause:
				WebController.Instance.UseConsumable(ItemType.Recovery, (TradeType)(-1), OnUsePotion<object>);
				break;
			}
		}

		AddToast(Util.LocalizedContentsString("USEPORTION"));
	}

	/// <summary>
	/// A non-null response is treated as success: the potion count is refreshed from the game
	/// manager and the use is recorded.
	/// </summary>
	void OnUsePotion<T>(T data)
	{
		if(data != null) {
			this.RefreshPotionCount();
			gm.Recorder.OnUsePortion();
		}
	}

	public void RefreshPotionCount()
	{
		this.potion_count.Text = gm.Recovery.ToString();
	}

	#endregion


	#region --------- Buff

	List<dfSprite> buffs = new List<dfSprite>();

	/// <summary>
	/// Fills the icons in order, one per buff. The count label shows "x2" and up only when the
	/// stack is above 1. Slots up to index 3 that no buff filled are hidden, and an empty or null
	/// map hides all three.
	/// </summary>
	public void SetBuff(Dictionary<SecureSDataSkill, byte> buffs)
	{
		int cnt = 0;

		if(buffs != null) {
			foreach(KeyValuePair<SecureSDataSkill, byte> kvp in buffs) {
				dfSprite icon = this.buffs[cnt];
				icon.IsVisible = true;
				icon.SpriteName = kvp.Key.Type.ToString();

				dfLabel count = icon.Controls[0] as dfLabel;
				if(kvp.Value > 1) {
					count.IsVisible = true;
					count.Text = Util.AppendString('x', kvp.Value);
				} else {
					count.IsVisible = false;
				}

				cnt ++;
			}
		}

		for(; cnt < 3; cnt ++) {
			this.buffs[cnt].IsVisible = false;
		}
	}

	#endregion


	#region --------- Cooltime

	Dictionary<Command, Cooltime> cooltimes = new Dictionary<Command, Cooltime>();

	/// <summary>
	/// Resets every registered cooltime by going through ResetCooltime.
	/// </summary>
	public void ResetAllCooltime()
	{
		foreach(Command key in cooltimes.Keys) {
			ResetCooltime(key);
		}
	}

	public void ResetCooltime(Command command)
	{
		Cooltime cool = null;
		if(cooltimes.TryGetValue(command, out cool)) {
			cool.Reset();
		}
	}

	/// <summary>
	/// The first Cooltime registered for a command is kept, and later registrations are ignored.
	/// </summary>
	public void SetCooltime(Command command, Cooltime cooltime)
	{
		if(!cooltimes.ContainsKey(command))
			cooltimes.Add(command, cooltime);
	}

	public void SetPickerButton(dfButton btn)
	{
		this.picker_button = btn;
		this.picker_bone = btn.GetComponentInChildren<dfLabel>();
		// Starts the picker hidden, clears the current picker and hides both bone labels.
		HidePicker(null);
	}

	public void SetPortionLabel(dfLabel label)
	{
		this.potion_count = label;
		RefreshPotionCount();
	}

	/// <summary>
	/// Icons are kept sorted by ZOrder after each add, so buff slot order follows draw order, not
	/// registration order.
	/// </summary>
	public void SetBuffIcon(dfSprite icon)
	{
		icon.IsVisible = false;

		buffs.Add(icon);
		buffs.Sort(delegate (dfSprite x, dfSprite y)
		{
			return x.ZOrder.CompareTo(y.ZOrder);
		});
	}

	public void PlayCooltime(Command command, float time)
	{
		Cooltime cool = null;
		if(cooltimes.TryGetValue(command, out cool)) {
			cool.Play(time);
		}
	}

	/// <summary>
	/// A command with no registered cooltime is always allowed.
	/// </summary>
	public bool CheckCooltime(Command command)
	{
		Cooltime cool = null;
		if(cooltimes.TryGetValue(command, out cool)) {
			return cool.Check();
		} else {
			return true;
		}
	}

	#endregion


	#region --------- Menu

	/// <summary>
	/// Builds the reward list from the drop items recorded so far, then pauses the game. Resume
	/// removes these rows, so the list is rebuilt on each pause.
	/// </summary>
	void Pause()
	{
		GameObject drop_item_prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
		List<ItemData> drop_items = gm.Recorder.DropItems;
		int item_length = drop_items.Count;

		for(int i = 0; i < item_length; i ++) {
			ItemData item = drop_items[i];

			dfControl reward = this.drop_items.AddPrefab(drop_item_prefab);
			SecureSDataItem temp_item = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);

			int length = reward.Controls.Count;
			for(int j = 0; j < length; j ++) {
				dfControl child = reward.Controls[j];

				// Child controls of the reward prefab are matched by name and filled from the item
				// data.
				switch(child.name) 
				{
				case "Name":
					dfLabel name = child as dfLabel;
					name.Text = Util.LocalizedNameString(item.item_index.ToString());
					break;
				case "Count":
					dfLabel count = child as dfLabel;
					count.Text = string.Format(Util.LocalizedContentsString("COUNT"), item.item_count);
					break;
				case "Icon":
					dfSprite icon = child as dfSprite;
					icon.SpriteName = temp_item.IconName;
					break;
				case "IconBack":
					dfSprite icon_back = child as dfSprite;
					icon_back.SpriteName = Util.GetItemGradeIcon(temp_item.Grade);
					break;
				}
			}
		}

		gm.Pause();
	}

	void Resume()
	{
		Util.AllRemoveChildControl(drop_items);

		gm.Resume();
	}

	public void OpenMenu()
	{
		// Opens only when no popup is showing and the menu is hidden, so repeated Escape presses
		// do not pause twice.
		if(PopupMgr.curPopup == null && !this.menu.IsVisible) {
			this.menu.IsVisible = true;

			string title;

			if(GameCore.IsInitialized) {
				// SalvationJudge and legacy quests use the QUESTPAUSE key and other quest types
				// use SALVATIONPAUSE. Without an initialized GameCore, QUESTPAUSE is used.
				if(GameMgr.quest_data.QuestType == QuestType.SalvationJudge || GameMgr.quest_data.QuestType == QuestType.legacy) {
					title = "QUESTPAUSE";
				} else {
					title = "SALVATIONPAUSE";
				}
			} else {
				title = "QUESTPAUSE";
			}

			int length = menu.Controls.Count;
			for(int i = 0; i < length; i ++) {
				dfControl child = menu.Controls[i];

				switch(child.name) 
				{
				case "Title":
					dfLabel lb = child as dfLabel;
					// The same key is looked up as a name string for the title and as a contents
					// string for the body.
					lb.Text = Util.LocalizedNameString(title);
					break;
				case "Label":
					dfLabel label = child as dfLabel;
					label.Text = Util.LocalizedContentsString(title);
					break;
				}
			}

			Pause();
		}
	}

	public void CloseMenu()
	{
		this.menu.IsVisible = false;

		Resume();
	}

	public void ExitGame()
	{
		gm.ExitGame(false);
	}

	public void RetryGame()
	{
		gm.ExitGame(true);
	}

	/// <summary>
	/// Ignored once the game has ended. Otherwise toggles recording, and the record animation plays
	/// only if StartRecord reports success.
	/// </summary>
	public void EveryPlay()
	{
		if(gm.CurProcess == GameMgr.GameProcess.End)
			return;

		if(GameCore.IsRecording()) {
			this.recAnim.Reset();
			this.recAnim.Stop();
			GameCore.StopRecord(true);
		} else {
			if(GameCore.StartRecord()) {
				this.recAnim.Play();
			}
		}
	}

	#endregion


	#region --------- Info

	/// <summary>
	/// Under 60 seconds the timer blinks, hidden whenever time % 2 is above 1, and turns redder as
	/// time runs out. At 59.5 the red is 135 + (60 − 59) × 2 = 137, and at 0.5 it is 135 + 60 × 2 =
	/// 255.
	/// </summary>
	public void SetRemainTime(double time)
	{
		if(time < 60) {
			if(time % 2 > 1) {
				timer.IsVisible = false;
			} else {
				timer.IsVisible = true;
			}

			float color = 135 + ((60 - Mathf.FloorToInt((float)time)) * 2);
			timer.Color = new Color32((byte)color, 0, 0, 255);
			timer.BottomColor = new Color32((byte)color, 95, 95, 255);
		} else {
			timer.Color = Color.white;
			timer.BottomColor = new Color32(95, 95, 95, 255);
		}

		timer.Text = Util.ConvertSimpleTimeString(time);
	}

	#endregion


	#region --------- HUD

	public void ClearHUD()
	{
		this.hud.gameObject.SetActive(false);
		this.touchHUD.gameObject.SetActive(false);
		this.keyHUD.gameObject.SetActive(false);
		this.hud.gameObject.SetActive(false);
	}

	/// <summary>
	/// Uses the touch layout when no joystick names are reported and the key layout otherwise. It
	/// also hides the menu and resumes the record animation if recording is active.
	/// </summary>
	public void VisibleHUD()
	{
		if(Input.GetJoystickNames().Length == 0) {
			VisibleHUD(true);
		} else {
			VisibleHUD(false);
		}

		this.hud.gameObject.SetActive(true);

		this.menu.IsVisible = false;

		if(GameCore.IsRecording()) {
			this.recAnim.Play();
		}
	}

	public void VisibleHUD(bool use_touch)
	{
		this.touchHUD.gameObject.SetActive(use_touch);
		this.keyHUD.gameObject.SetActive(!use_touch);
	}

	public void Console()
	{
	}

	Queue<Achievement> complete_achievements = new Queue<Achievement>();

	/// <summary>
	/// Only one achievement shows at a time. Those arriving while the panel is visible wait in the
	/// queue, and AchievementFade shows the next one when it finishes.
	/// </summary>
	public void AchievementComplete(Achievement achievement)
	{
		if(!this.achievementPanel.IsVisible) {
			dfLabel lb = achievementPanel.GetComponentInChildren<dfLabel>();
            // Event and daily achievements use fixed format keys. Others use their category name
            // as the key, and all of them insert the localized "Index_Grade" name.
            if(achievement.AchievementType == AchievementType.Event) {
                lb.Text = string.Format(Util.LocalizedContentsString("EVENT"), Util.LocalizedNameString(achievement.Index + "_" + achievement.Grade));
            } else if(achievement.AchievementType == AchievementType.Daily) {
                lb.Text = string.Format(Util.LocalizedContentsString("DAILY"), Util.LocalizedNameString(achievement.Index + "_" + achievement.Grade));
            } else {
				lb.Text = string.Format(Util.LocalizedContentsString(achievement.GetCategory().ToString()), 
                    Util.LocalizedNameString(achievement.Index + "_" + achievement.Grade));
			}
            achievementPanel.BringToFront();
			this.achievementPanel.Opacity = 0f;
			this.achievementPanel.IsVisible = true;

			this.StartCoroutine(AchievementFade());
		} else {
			complete_achievements.Enqueue(achievement);
		}
	}

	/// <summary>
	/// Fades in at one opacity unit per second, so about 1 second, holds for 1 second, fades out,
	/// and then chains to the next queued achievement.
	/// </summary>
	IEnumerator AchievementFade()
	{
		while(this.achievementPanel.Opacity < 1f) {
			yield return new WaitForEndOfFrame();
			this.achievementPanel.Opacity += Time.deltaTime;
		}

		yield return new WaitForSeconds(1f);

		while(this.achievementPanel.Opacity > 0f) {
			yield return new WaitForEndOfFrame();
			this.achievementPanel.Opacity -= Time.deltaTime;
		}

		this.achievementPanel.IsVisible = false;

		if(complete_achievements.Count > 0) {
			AchievementComplete(complete_achievements.Dequeue());
		}
	}

	/// <summary>
	/// Starts from full opacity after the delay, then drops by deltaTime / duration per frame. The
	/// callback fires once, the first time opacity reaches 0.5, and is then cleared. Opacity is
	/// finally clamped to 0.
	/// </summary>
	public IEnumerator FadeIn(float delay, float duration, System.Action receive)
	{
		this.fade.IsInteractive = true;
		this.fade.Opacity = 1;

		yield return new WaitForSeconds(delay);

		while(this.fade.Opacity > 0) {
			this.fade.Opacity -= Time.deltaTime / duration;
			if(this.fade.Opacity <= 0.5f && receive != null) {
				this.fade.IsInteractive = false;
				receive();
				receive = null;
			}
			yield return new WaitForEndOfFrame();
		}

		this.fade.Opacity = 0;
    }

	/// <summary>
	/// Raises opacity until it reaches 1 and invokes the callback only after that, so the screen is
	/// fully covered first. The fade stays interactive afterwards.
	/// </summary>
	public IEnumerator FadeOut(float duration, System.Action receive)
	{
		this.fade.IsInteractive = true;
		this.fade.Opacity = 0;

		while(true) {
			this.fade.Opacity += Time.deltaTime / duration;

			if(this.fade.Opacity >= 1) {
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		if(receive != null) {
			receive();
		}
	}

	/// <summary>
	/// Reverses a consumable on failure, chosen by the returned item type. A buff clears the buff
	/// and resets abilities, a summon kills every friendly monster, and a recovery kills the local
	/// player.
	/// </summary>
	public void FailUseConsumables(Res_UseConsumable packet)
	{
		ItemType type = (ItemType)packet.return_type;

		switch(type)
		{
		case ItemType.Buff:
			this.gm.LocalPlayer.ClearBuff();
			this.player.ResetAbility();
			break;
		case ItemType.Summon:
			int length = gm.Players.Count;
			for(int i = 0; i < length; i ++) {
				MoveController controller = gm.Players[i];
				if(controller is MonsterController) {
					MonsterController monster = controller as MonsterController;
					if(monster.IsFriend) {
						monster.HP.KillMySelf(false);
					}
				}
			}
			break;
		case ItemType.Recovery:
			this.player.HP.KillMySelf(false);
			break;
		}
	}

	#endregion


	void Update()
	{
		// Bars follow the player only after InitPlayerGauge has set it.
		if(this.player != null) {
			hp.Value = this.player.HP.NormalizedHP;
			st.Value = this.player.Stamina.NormalizedST;
		}

		if(Input.GetKeyUp(KeyCode.Escape)) {
			OpenMenu();
		}

		// The highlight rises at 10 opacity units per second to full, about 0.1 seconds, then
		// falls back at the same rate.
		if(use_highlight) {
			this.st_highlight.Opacity += Time.deltaTime * 10;

			if(this.st_highlight.Opacity >= 1) {
				use_highlight = false;
			}
		} else {
			if(this.st_highlight.Opacity > 0) {
				this.st_highlight.Opacity -= Time.deltaTime * 10;
			}
		}
	}

	public void HighlightST()
	{
		this.use_highlight = true;
		this.st_highlight.Opacity = 0;
	}

	/// <summary>
	/// Every 10 seconds, drains the notices present at the start of the pass, capturing the count
	/// first. Each message is split on newlines into lines for the notice toast.
	/// </summary>
	IEnumerator VisibleNoticeToast()
	{
		while(true) {
			Queue<WebController.ServerMessage> notices = WebController.Instance.Notice;
			if(notices != null && notices.Count > 0) {
				int length = notices.Count;

				for(int i = 0; i < length; i ++) {
					WebController.ServerMessage msg = notices.Dequeue();
					string[] messages = msg.message.Split('\n');

					this.notice_toast.AddToast(messages);
				}
			}

			yield return new WaitForSeconds(10);
		}
	}
}
