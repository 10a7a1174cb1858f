// Stand-in for Stan's Assets Android Native (Google Play Games player and achievements): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayerTemplate
{
	public string playerId;
	public string name;

	public GooglePlayerTemplate(string playerId, string name)
	{
		this.playerId = playerId;
		this.name = name;
	}
}

public class GooglePlayResult
{
	public bool isSuccess;

	public GooglePlayResult(bool isSuccess)
	{
		this.isSuccess = isSuccess;
	}
}

public class GP_GamesResult : GooglePlayResult
{
	public GP_GamesResult(bool isSuccess) : base(isSuccess) {}
}

public class GPAchievement
{
	public string id;
	public int currentSteps;
	public int totalSteps = 1;

	public GPAchievement(string id)
	{
		this.id = id;
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public const string ACHIEVEMENT_UPDATED = "achievement_updated";
	public const string ACHIEVEMENTS_LOADED = "achievements_loaded";

	public GooglePlayerTemplate player;

	public Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	private bool connected { get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; } }

	public GPAchievement GetAchievement(string id)
	{
		GPAchievement achievement;
		achievements.TryGetValue(id, out achievement);
		return achievement;
	}

	/// <summary>
	/// Nothing is fetched: the dictionary holds only what this stub recorded, and success just
	/// mirrors the connection state, where the plugin loads the player's achievements from Google
	/// Play Games.
	/// </summary>
	public void LoadAchievements()
	{
		Debug.Log("GooglePlayManager: LoadAchievements (" + achievements.Count + ")");
		bool success = connected;
		Later(() => dispatch(ACHIEVEMENTS_LOADED, new GooglePlayResult(success)));
	}

	public void UnlockAchievementById(string id)
	{
		Debug.Log("GooglePlayManager: UnlockAchievementById " + id);
		bool success = connected;
		if(success)
		{
			GPAchievement achievement = Record(id);
			achievement.currentSteps = achievement.totalSteps;
		}
		Later(() => dispatch(ACHIEVEMENT_UPDATED, new GP_GamesResult(success)));
	}

	public void RevealAchievementById(string id)
	{
		Debug.Log("GooglePlayManager: RevealAchievementById " + id);
		bool success = connected;
		if(success)
			Record(id);
		Later(() => dispatch(ACHIEVEMENT_UPDATED, new GP_GamesResult(success)));
	}

	/// <summary>
	/// Only logs the local records; the plugin opens Google Play's achievements screen.
	/// </summary>
	public void ShowAchievementsUI()
	{
		Debug.Log("GooglePlayManager: ShowAchievementsUI");
		foreach(GPAchievement achievement in achievements.Values)
			Debug.Log("  " + achievement.id + " " + achievement.currentSteps + "/" + achievement.totalSteps);
	}

	private GPAchievement Record(string id)
	{
		GPAchievement achievement = GetAchievement(id);
		if(achievement == null)
		{
			achievement = new GPAchievement(id);
			achievements.Add(id, achievement);
		}
		return achievement;
	}
}
