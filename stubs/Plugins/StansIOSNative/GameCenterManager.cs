// Stand-in for Stan's Assets iOS Native (Game Center achievements): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Result
{
	public bool IsSucceeded;

	public ISN_Result(bool isSucceeded)
	{
		IsSucceeded = isSucceeded;
	}
}

public class ISN_AcheivmentProgressResult : ISN_Result
{
	public AchievementTemplate info;

	public ISN_AcheivmentProgressResult(AchievementTemplate info) : base(true)
	{
		this.info = info;
	}
}

public class AchievementTemplate
{
	public string id;
	public float progress;
}

public class GameCenterPlayerTemplate
{
}

public static class GameCenterManager
{
	public static event Action<ISN_Result> OnAchievementsLoaded = delegate {};

	public static List<AchievementTemplate> achievements = new List<AchievementTemplate>();

	public static GameCenterPlayerTemplate player;

	/// <summary>
	/// Only updates the local list and raises no event; the plugin reports the progress to Game
	/// Center.
	/// </summary>
	public static void submitAchievement(float percent, string achievementId)
	{
		Debug.Log("GameCenterManager: submitAchievement " + achievementId + " " + percent);
		AchievementTemplate achievement = achievements.Find(a => a.id == achievementId);
		if(achievement == null)
		{
			achievement = new AchievementTemplate();
			achievement.id = achievementId;
			achievements.Add(achievement);
		}
		achievement.progress = percent;
	}
}
