/*
 * Wraps one achievement grade of an AchievementSet and derives its state from the set's current
 * grade and count. Grades below the set's grade are rewarded and report a full count, and grades
 * above it are still in progress. The current grade is complete once the set is completed or its
 * count reaches SubjectCount. GetCategory checks the daily type first, then the subject, and falls
 * back to BATTLEPERMANENT.
 */
using UnityEngine;
using BMNet;

//@brief 정렬 순서: 보상 대기 -> 진행 중 -> 보상 완료
public enum AchievementState
{
	/// <summary>
	/// The numeric order drives sorting: Complete (0) comes before Progress (1), which comes before
	/// Reward (2).
	/// </summary>
	Complete = 0,
	Progress,
	Reward,
}

public enum AchievementCategory
{
	DAILY = 0,
	BATTLEPERMANENT,
	CAMPPERMANENT,
	MODEPERMANENT,
}

public class Achievement
{
	private SDataAchievement data;
	private AchievementSet owner;

	public Achievement(SDataAchievement data, AchievementSet owner)
	{
		this.data = data;
		this.owner = owner;
	}

	public SDataAchievement AchievementData { get { return data; } }
	public AchievementType AchievementType { get { return data.Type; } }
	public int Index { get { return data.Index; } }
	public int Grade { get { return data.Grade; } }
	public int SubjectCount { get { return data.SubjectCount; } }
	public string SubjectGroup { get { return data.SubjectGroup; } }

	public float Normalized
	{
		get
		{
			// Anything not in progress reads as full, and a SubjectCount of zero or less also
			// reads as full so the division is never by zero.
			if (GetState() != AchievementState.Progress || data.SubjectCount <= 0)
				return 1f;
			// For example, a count of 3 out of 10 gives 0.3, and counts above SubjectCount clamp
			// to 1.
			return Mathf.Clamp01((float)GetCurCount() / data.SubjectCount);
		}
	}

	public int GetCurCount()
	{
		// An earlier grade counts as fully done.
		if (data.Grade < owner.Grade)
			return data.SubjectCount;
		return owner.Count;
	}

	public int GetTrimmedCount()
	{
		return Mathf.Min(GetCurCount(), data.SubjectCount);
	}

	public AchievementState GetState()
	{
		if (data.Grade < owner.Grade)
			return AchievementState.Reward;
		if (data.Grade > owner.Grade)
			return AchievementState.Progress;
		// A completed set counts as complete even when its count is below SubjectCount.
		if (owner.Completed || GetCurCount() >= data.SubjectCount)
			return AchievementState.Complete;
		return AchievementState.Progress;
	}

	public bool IsInProgress()
	{
		return GetState() == AchievementState.Progress;
	}

	public AchievementCategory GetCategory()
	{
		// Daily achievements are grouped by type before their subject is checked.
		if (data.Type == AchievementType.Daily)
			return AchievementCategory.DAILY;

		switch (data.Subject)
		{
		case AchievementSubject.SalvationJudgeSuccess:
		case AchievementSubject.SalvationJudgeFail:
		case AchievementSubject.SalvationRevengeSuccess:
		case AchievementSubject.SalvationRevengeFail:
		case AchievementSubject.ArenaQuestClearCount:
		case AchievementSubject.ArenaQuestFailDeath:
		case AchievementSubject.DungeonQuestClearCount:
		case AchievementSubject.DungeonQuestFailDeath:
		case AchievementSubject.PlayerKillCount2:
			return AchievementCategory.MODEPERMANENT;
		case AchievementSubject.Login:
		case AchievementSubject.SocialLogin:
		case AchievementSubject.Upgrade:
		case AchievementSubject.Manufacture:
		case AchievementSubject.ShardInchant:
		case AchievementSubject.ShardRemove:
		case AchievementSubject.Friends:
		case AchievementSubject.HaveGold:
		case AchievementSubject.HaveBone:
		case AchievementSubject.HaveEpicEquipment:
		case AchievementSubject.ManufactureItem:
		case AchievementSubject.UpgradeItem:
		case AchievementSubject.CollectItem:
		case AchievementSubject.ItemPackageCompleteCount:
		case AchievementSubject.AchieveAllCompleteCount:
		case AchievementSubject.AchieveNormalCompleteCount:
		case AchievementSubject.AchieveTrophyCompleteCount:
			return AchievementCategory.CAMPPERMANENT;
		}
		return AchievementCategory.BATTLEPERMANENT;
	}
}
