/*
 * Holds one achievement's grade tiers, built from table rows, and the player's grade, count and
 * completed flag copied from server data. Init sorts the tiers by grade, so every lookup walks
 * them from the lowest up. SetValue and AddValue change the count, then mark the set completed
 * once the current tier's target is reached; GetReward accepts new server data only for the
 * current tier.
 */
using System.Collections.Generic;
using BMNet;

//@brief 한 업적(index)의 등급 목록과 진행 상태
public class AchievementSet
{
	private List<Achievement> achievements = new List<Achievement>();

	private int grade;
	private int count;
	private bool completed;

	public AchievementType Type;
	public AchievementSubject Subject;

	public int Grade { get { return grade; } }
	public int Count { get { return count; } }
	public bool Completed { get { return completed; } }

	public void Init(MyAchievementData my_data, List<SDataAchievement> list)
	{
		achievements.Clear();
		foreach (SDataAchievement data in list)
		{
			achievements.Add(new Achievement(data, this));
		}
		// The sort lets the lookups below take the first match as the lowest fitting grade, and
		// lets index 0 supply Type and Subject; an empty list makes that index throw.
		achievements.Sort((a, b) => a.Grade.CompareTo(b.Grade));

		Type = achievements[0].AchievementData.Type;
		Subject = achievements[0].AchievementData.Subject;

		UpdateData(my_data);
	}

	public void UpdateData(MyAchievementData my_data)
	{
		grade = my_data.grade;
		count = my_data.count;
		completed = my_data.completed;
	}

	//@brief 진행 중인 등급, 모두 끝났으면 마지막 등급
	public Achievement GetCurAchievement()
	{
		foreach (Achievement achievement in achievements)
		{
			// Grades 1, 2, 3 with stored grade 2 give the grade 2 tier; stored grade 4 matches
			// none and falls through to the last tier, grade 3.
			if (achievement.Grade >= grade)
				return achievement;
		}
		return achievements.Count > 0 ? achievements[achievements.Count - 1] : null;
	}

	//@brief 달성한 마지막 등급
	public Achievement GetEndAchievement()
	{
		Achievement end = null;
		foreach (Achievement achievement in achievements)
		{
			if (achievement.GetState() == AchievementState.Progress)
				break;
			end = achievement;
		}
		return end;
	}

	public Achievement GetAchievementByID(string id)
	{
		foreach (Achievement achievement in achievements)
		{
			if (achievement.AchievementData.ID == id)
				return achievement;
		}
		return null;
	}

	public Achievement SetValue(int value)
	{
		count = value;
		return Refresh();
	}

	public Achievement AddValue(int value)
	{
		count += value;
		return Refresh();
	}

	private Achievement Refresh()
	{
		Achievement achievement = GetCurAchievement();
		// Completion needs the found tier to be the stored grade itself, not a higher one picked
		// because the stored grade has no tier, and the count to reach that tier's target.
		if (achievement != null && achievement.Grade == grade && count >= achievement.SubjectCount)
			completed = true;
		return achievement;
	}

	public bool GetReward(MyAchievementData my_data)
	{
		// Server data for any other index is refused and leaves the local state unchanged.
		if (my_data == null || my_data.index != GetCurAchievement().Index)
			return false;

		UpdateData(my_data);
		return true;
	}
}
