/*
 * Declares quest rows and the ComSDataQuest component that lists them, with no secure copy or
 * lookup logic. Monster1 to Monster5 are ints, the same key type SDataMonsterMgr uses. The
 * equipment fields Weapon to Boots are strings, unlike the int equipment fields that SDataNPCMgr
 * passes to the item table.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using BMNet;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataQuest
{
	public int					Index;
	public int					Act;
	public int					QuestLevel;
	public QuestType			QuestType;
	public int					PlayLevel;
	public int					PrevIndex;
	public int					PrevLevel;
	/// <summary>
	/// LimitTime is a double, the only floating-point value in the row.
	/// </summary>
	public double				LimitTime;
	public int					EXP;
	public int					Gold;
	public SkillType			Buff1;
	public SkillType			Buff2;
	public SkillType			Buff3;
	public SkillType			Buff4;
	public int					Monster1;
	public int					Monster2;
	public int					Monster3;
	public int					Monster4;
	public int					Monster5;
	public SkillType			RecommedSkill1;
	public SkillType			RecommedSkill2;
	public SkillType			RecommedSkill3;
	public SkillType			RecommedSkill4;
	public SkillType			RecommedSkill5;
	public string				Weapon;
	public string				Head;
	public string				Upper;
	public string				Lower;
	public string				Gloves;
	public string				Boots;
    public int					RecommendLevel;
    public int					RecoveryPotion;
    public int					ReviveLimit;
    public string				Scene;
}

public class ComSDataQuest : MonoBehaviour 
{
	public string				fileName = "SystemData_Quest.xls";
	public List<SDataQuest>		dataInfoList = new List<SDataQuest>();
}
