/*
 * Holds achievement rows as plain serializable records in a list on a MonoBehaviour, next to the
 * spreadsheet file name they belong to; nothing here reads or checks the rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using BMNet;

[System.Serializable]
public class SDataAchievement
{
	public int Index;

	public AchievementType Type;
	public AchievementSubject Subject;
	public int Grade;

	public AchievementSubjectType SubjectType;
	public string SubjectGroup;
	public int SubjectIndex;
	public int SubjectGrade;
	public int SubjectCount;

	public RewardType RewardType;
	public int RewardIndex;
	public int RewardAmount;
	
	// achievement next
	public string ID;
	public string NextID;
}

public class ComSDataAchievement : MonoBehaviour
{
    /// <summary>
    /// HideInInspector keeps the file name out of the Unity Inspector, while the field stays public
    /// and serialized.
    /// </summary>
    [HideInInspector]
    public string fileName = "SystemData_Achievement.xls";
	
	public List<SDataAchievement> dataInfoList = new List<SDataAchievement>();
}
