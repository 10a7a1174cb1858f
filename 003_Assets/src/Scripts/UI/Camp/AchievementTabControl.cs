/*
 * Builds and refreshes one tab of achievement rows in the camp UI. Wake finds the shared
 * AchievementSection if none is assigned, then SetList adds one empty row prefab for each
 * achievement that passes the tab's filter. SetData later walks the same filtered list in the same
 * order and fills row j from achievement j, so both methods must keep identical filtering. Select
 * registers this tab with the section before filling the rows, and Reset refills them in place.
 */
using UnityEngine;
using BMNet;
using ES2Types;
using System;

public class AchievementTabControl : TabControl
{
	public AchievementCategory category;
	protected AchievementSection section;

	public override void Wake()
	{
		base.Wake();

		if (this.section == null)
		{
			this.section = GameObject.FindObjectOfType<AchievementSection>();
		}
		this.SetList();
	}

	protected virtual void SetList()
	{
		AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
		var prefab = ResourcesMgr.LoadResource("UI/Camp/AchievementList") as GameObject;
		System.Collections.Generic.List<Achievement> achievements = null;
		// The DAILY tab shows every daily achievement. Any other category reads from the permanent
		// list and keeps only entries whose GetCategory matches, as the check inside the loop
		// does.
		if (this.category == AchievementCategory.DAILY)
		{
			achievements = achievement_mgr.GetAllAchievements(AchievementType.Daily);
		}
		else
		{
			achievements = achievement_mgr.GetAllAchievements(AchievementType.Permanent);
		}
		for (int i = 0, cnt = achievements.Count; i < cnt; ++i)
		{
			var achievement = achievements[i];
			if (this.category == AchievementCategory.DAILY || this.category == achievement.GetCategory())
			{
				// Only empty rows are added here; SetData supplies their text and state and
				// expects one row for each accepted achievement.
				this.control.AddPrefab(prefab);
			}
		}
	}

	protected virtual void SetData()
	{
		AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
		System.Collections.Generic.List<Achievement> achievements = null;
		if (this.category == AchievementCategory.DAILY)
		{
			achievements = achievement_mgr.GetAllAchievements(AchievementType.Daily);
		}
		else
		{
			achievements = achievement_mgr.GetAllAchievements(AchievementType.Permanent);
		}
		var origin_cnt = achievements.Count;
		int j = 0;
		for (int i = 0; i < origin_cnt; ++i)
		{
			var achievement = achievements[i];
			if (this.category == AchievementCategory.DAILY || this.category == achievement.GetCategory())
			{
				// j advances only for accepted achievements, which matches the
				// one-row-per-accepted-achievement order that SetList used.
				var anchor = this.control.Controls[j++];
				for (int p = 0, control_cnt = anchor.Controls.Count; p < control_cnt; ++p)
				{
					var control = anchor.Controls[p];
					switch (control.name)
					{
					case "Name":
						var name = control as dfLabel;
						// Name and description both use the index and grade, joined by '_', as the
						// localization key.
						name.Text = Util.LocalizedNameString( Util.AppendString( achievement.Index, '_', achievement.Grade));
						break;
					case "Contents":
						var contents = control as dfLabel;
						contents.Text = Util.LocalizedContentsString( Util.AppendString( achievement.Index, '_', achievement.Grade));
						break;
					case "Slider":
						var slider = control as dfSlider;
						slider.MinValue = 0;
						slider.MaxValue = achievement.SubjectCount;
						// The slider runs from 0 to SubjectCount and shows GetTrimmedCount rather
						// than the raw count.
						slider.Value = achievement.GetTrimmedCount();
						break;
					case "Progress":
						var progress = control as dfLabel;
						int current_count = achievement.GetCurCount();
						// While in progress the raw count is shown, in yellow when it overshoots
						// the target (12 of 10 gives a yellow "12 / 10"). Otherwise the count is
						// pinned to the target and shown in white as "10 / 10".
						if (achievement.IsInProgress())
						{
							if (current_count > achievement.SubjectCount)
							{
								progress.Color = Color.yellow;
							}
							else
							{
								progress.Color = Color.white;
							}
						}
						else
						{
							progress.Color = Color.white;
							current_count = achievement.SubjectCount;
						}
						progress.Text = Util.AppendString(current_count, " / ", achievement.SubjectCount);
						break;
					case "Reward":
						var reward = control as dfLabel;
						var data = achievement.AchievementData;
						if (data.RewardType == RewardType.Item)
						{
							reward.Text = Util.AppendString(Util.LocalizedNameString(data.RewardIndex.ToString()), ' ', string.Format(Util.LocalizedContentsString("COUNT"), data.RewardAmount));
						}
						else
						{	
							reward.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", data.RewardType)), data.RewardAmount);
						}
						break;
					case "Button":
						var button = control as dfButton;
						// Only a Complete achievement gets a working button, bound to the
						// section's GetReward with the achievement as its data. Reward shows
						// COMPLETE and any other state shows GETREWARD, both disabled.
						if (achievement.GetState() == AchievementState.Complete)
						{
							button.Text = Util.LocalizedNameString("GETREWARD");
							var binder = button.GetComponent<ButtonDataBinding>();
							binder.data = achievement;
							binder.binding = this.section.GetReward;
							button.IsInteractive = true;
							button.IsEnabled = true;
						}
						else if (achievement.GetState() == AchievementState.Reward)
						{
							button.Text = Util.LocalizedNameString("COMPLETE");
							button.IsInteractive = true;
							button.IsEnabled = false;
						}
						else
						{
							button.Text = Util.LocalizedNameString("GETREWARD");
							button.IsInteractive = true;
							button.IsEnabled = false;
						}
					break;
					}
				}
			}
		}
	}

	public override void Select()
	{
		// The section is told which tab is active before the rows are filled and before the base
		// selection runs.
		this.section.SetTabControl(this);
		this.SetData();
		base.Select();
	}
	
	public override void Unselect()
	{
		
	}
	
	public override void Reset()
	{
		this.SetData();
	}
}
