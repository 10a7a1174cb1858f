/*
 * Defines skill rows per SkillType and Grade. SDataSkill is the serializable form held in
 * ComSDataSkill.dataInfoList. SecureSDataSkill copies one row, moving Grade into an ObscuredInt
 * and the abilities into a SecureAbility through Init.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataSkill
{
	public SkillType		Type;
	public int				Grade;
	public Ability			Ability = new Ability();
}

public class SecureSDataSkill
{
	public SkillType		Type;
	public ObscuredInt 		Grade;
	public SecureAbility	Ability = new SecureAbility();
	
    public SecureSDataSkill( SDataSkill data )
    {
		Type 		= data.Type;
		Grade 		= data.Grade;

		Ability.Init( data.Ability );
	}
}

public class ComSDataSkill : MonoBehaviour 
{
	public string				fileName = "SystemData_PlayerSkill.xls";
	public List<SDataSkill>		dataInfoList = new List<SDataSkill>();
}
