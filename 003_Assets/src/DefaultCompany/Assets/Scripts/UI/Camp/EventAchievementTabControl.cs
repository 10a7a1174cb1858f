/*
 * Shows the player's event achievements as rows with a name, a description, progress, a reward and
 * a claim button. SetList adds one row prefab per event achievement, and SetData then fills row k
 * with achievement k. SetData therefore relies on SetList having built at least as many rows, in
 * the same order. The button of a completed achievement hands it to section.GetReward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using dfScriptLite;
using BMNet;

public class EventAchievementTabControl : AchievementTabControl
{
    protected override void SetList()
    {
        AchievementMgr manager = Player.Instance.AchievementMgr;
        GameObject achievementItem = ResourcesMgr.LoadResource("UI/Camp/EventAchievementList") as GameObject;

        List<Achievement> achievements = null;
        achievements = manager.GetAllAchievements(AchievementType.Event);

        for (int i = 0, max = achievements.Count; i < max; i++)
        {
            control.AddPrefab(achievementItem);
        }
    }

    protected override void SetData()
    {
        AchievementMgr manager = Player.Instance.AchievementMgr;
        List<Achievement> achievements = manager.GetAllAchievements(AchievementType.Event);

        int max = achievements.Count;
        int k = 0;
        for (int i = 0; i < max; i++)
        {
            Achievement achievement = achievements[i];
            // Rows are matched to achievements by position only.
            dfControl achieve = control.Controls[k++];
            for (int j = achieve.Controls.Count, l = 0; l < j; l++)
            {
                dfControl data = achieve.Controls[l];
                // Children are matched by name, and children with names not listed here are left
                // unchanged.
                switch (data.name)
                {
                    case "Name":
                        dfLabel name = data as dfLabel;
                        // Text keys are the achievement index and grade joined by an underscore.
                        name.Text = Util.LocalizedNameString(Util.AppendString(achievement.Index, '_', achievement.Grade));
                        break;
                    case "Contents":
                        dfLabel contents = data as dfLabel;
                        contents.Text = Util.LocalizedContentsString(Util.AppendString(achievement.Index, '_', achievement.Grade));
                        break;

                    case "Slider":
                        dfSlider slider = data as dfSlider;
                        slider.MinValue = 0;
                        slider.MaxValue = achievement.SubjectCount;
                        // The slider uses the trimmed count, while the Progress label uses the raw
                        // count.
                        slider.Value = achievement.GetTrimmedCount();
                        break;
                    case "Progress":
                        dfLabel progress = data as dfLabel;
                        int count = achievement.GetCurCount();
                        // While in progress the raw count is shown, turning yellow once it exceeds
                        // the target, e.g. 12 / 10. Otherwise the target is shown on both sides,
                        // e.g. 10 / 10.
                        if (achievement.IsInProgress())
                        {
                            if (count > achievement.SubjectCount)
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
                            count = achievement.SubjectCount;
                        }
                        progress.Text = Util.AppendString(count, " / ", achievement.SubjectCount);
                        break;
                    case "Reward":
                        dfLabel reward = data as dfLabel;
                        SDataAchievement sdata = achievement.AchievementData;
                        // Item rewards show the item's name and count. Every other type shows a
                        // sprite named Icon_ plus the type, followed by the amount.
                        switch (sdata.RewardType)
                        {
                            case RewardType.Item:
                                reward.Text = Util.AppendString(Util.LocalizedNameString(sdata.RewardIndex.ToString()),
                                ' ', string.Format(Util.LocalizedContentsString("COUNT"), sdata.RewardAmount));
                                break;
                            default:
                                reward.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", sdata.RewardType)), sdata.RewardAmount);
                                break;
                        }

                        break;

                    case "Button":
                        dfButton button = data as dfButton;
                        // Only the Complete state binds the button to GetReward and enables it.
                        // The Reward state shows COMPLETE disabled, and any other state shows
                        // GETREWARD disabled.
                        if (achievement.GetState() == AchievementState.Complete)
                        {
                            button.Text = Util.LocalizedNameString("GETREWARD");
                            ButtonDataBinding bind = button.GetComponent<ButtonDataBinding>();
                            bind.data = achievement;
                            bind.binding = section.GetReward;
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
