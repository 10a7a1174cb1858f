/*
 * Drives the achievement screen: Init hides the reset button, fills the branding label,
 * description and icon, then lights the category notification markers. SetAlram clears all five
 * markers and re-lights one per type or permanent category that has a completed achievement.
 * ResetList repeats that pass and resets whatever tab SetTabControl last registered. Clear drops
 * that tab reference.
 */
using UnityEngine;
using BMNet;

public class AchievementSection : Section {
	private TabControl cur_tab;
	public dfButton reset;

	public dfSprite event_alram;
	public dfSprite daily_alram;
	public dfSprite battle_alram;
	public dfSprite camp_alram;
	public dfSprite mode_alram;

	public dfLabel branding;
	public dfLabel brandingDescription;
	public dfSprite brandingIcon;

	protected override void Init() {
		reset.IsVisible = false;
		base.Init();
		branding.Text = Util.LocalizedNameString("GOOGLEPLAYACHIEVEMENT");
		brandingDescription.Text = Util.LocalizedContentsString("GOOGLEPLAYACHIEVEMENT");
		brandingIcon.SpriteName = "GoogleAchievement";

		SetAlram();
	}

	protected override void SetTitle() {
		CampMgr.Instance.SetTitle("ACHIEVEMENT");
	}

	protected override void Clear() {
		cur_tab = null;
	}

	/// <summary>
	/// Callback taking generic data that is treated as an Achievement. A reward request is sent
	/// only when the achievement manager exists and the entry's state is Complete.
	/// </summary>
	public void GetReward<T>(T data) {
		var reward = data as Achievement;
		var mgr = Player.Instance.AchievementMgr;
		if(mgr != null) {
			var state = reward.GetState();
			if(state == AchievementState.Complete) {
				mgr.RequestReward(reward.Index);
			}
		}
	}

	public void SetTabControl(TabControl tab) {
		cur_tab = tab;
	}

	private void SetAlram() {
		// Every marker is switched off first, so a category whose completed achievements are gone
		// does not stay lit from an earlier pass.
		EventAlram(false);
		DailyAlram(false);
		BattleAlram(false);
		CampAlram(false);
		ModeAlram(false);
		var mgr = Player.Instance.AchievementMgr;
		if(mgr != null) {
			var list = mgr.GetCompleteAchievements();
			for(int i = 0, count = list.Count; i < count; ++i) {
				var value = list[i];
				if(value.AchievementType == AchievementType.Event) {
					EventAlram(true);
				}
				else if(value.AchievementType == AchievementType.Daily) {
					DailyAlram(true);
				}
				else if(value.AchievementType == AchievementType.Permanent) {
					switch(value.GetCategory()) {
						case AchievementCategory.BATTLEPERMANENT:
						BattleAlram(true);
						break;
						case AchievementCategory.CAMPPERMANENT:
						CampAlram(true);
						break;
						case AchievementCategory.MODEPERMANENT:
						ModeAlram(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Markers are refreshed before the tab reset, and the tab reset is skipped when no tab has
	/// been registered.
	/// </summary>
	public void ResetList() {
		SetAlram();
		if(cur_tab != null) {
			cur_tab.Reset();
		}
	}

	public void EventAlram(bool isVisible) {
		event_alram.IsVisible = isVisible;
	}

	public void DailyAlram(bool isVisible) {
		daily_alram.IsVisible = isVisible;
	}

	public void BattleAlram(bool isVisible) {
		battle_alram.IsVisible = isVisible;
	}

	public void CampAlram(bool isVisible) {
		camp_alram.IsVisible = isVisible;
	}

	public void ModeAlram(bool isVisible) {
		mode_alram.IsVisible = isVisible;
	}

	public void GamcenterAchievement() {
		var mgr = Player.Instance.AchievementMgr;
		if(mgr != null) {
			mgr.ShowAchievementUI();
		}
	}
}
