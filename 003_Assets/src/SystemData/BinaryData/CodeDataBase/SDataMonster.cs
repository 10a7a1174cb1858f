/*
 * Describes monster rows in two forms. SDataMonster is the serializable form kept in
 * ComSDataMonster.dataInfoList, and SecureSDataMonster is the runtime copy built from one row. The
 * copy moves guard level, HP, the five resist values and BackAttackable into ObscuredInt fields
 * and the abilities into a SecureAbility. Identity, names, affect strings and resource strings
 * stay plain. SDataMonsterMgr builds one copy per row when it loads.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataMonster
{
	public int			Index;
	public string		Name;
	public string		Group;
	public int			Level;
	public Tribe		Tribe;
	public ElementType	ElementType;
	public AbnormalType	AbnormalType;
	public int			GuardLevel;
	public int			MaxHP;
	public Ability		Ability = new Ability();

	/// <summary>
	/// Each resist value is paired with the affect string that follows it, for groggy, stun, weak,
	/// poison and explosion in turn.
	/// </summary>
	public int			GroggyResist;
	public string		GroggyAffect = string.Empty;
	public int			StunResist;
	public string		StunAffect = string.Empty;
	public int			WeakResist;
	public string		WeakAffect = string.Empty;
	public int			PoisonResist;
	public string		PoisonAffect = string.Empty;
	public int			ExplosionResist;
	public string		ExplosionAffect = string.Empty;

    /// <summary>
    /// Stored as an int rather than a bool, and copied into an ObscuredInt in the secure form.
    /// </summary>
    public int			BackAttackable;
	public string 		resource = string.Empty;
    public string 		icon = string.Empty;
}

public class SecureSDataMonster
{
	public int					Index;
	public string				Name;
	public string				Group;
	public int					Level;
	public Tribe				Tribe;
	public ElementType			ElementType;
	public AbnormalType			AbnormalType;
	/// <summary>
	/// Each obscured field starts at 0, so it holds a valid value before the constructor assigns
	/// the row's value.
	/// </summary>
	public ObscuredInt			GuardLevel = 0;
	public ObscuredInt			MaxHP = 0;
	public SecureAbility		Ability = new SecureAbility();

    public ObscuredInt			GroggyResist = 0;
	public string				GroggyAffect = string.Empty;
	public ObscuredInt			StunResist = 0;
	public string				StunAffect = string.Empty;
	public ObscuredInt			WeakResist = 0;
	public string				WeakAffect = string.Empty;
	public ObscuredInt			PoisonResist = 0;
	public string				PoisonAffect = string.Empty;
	public ObscuredInt			ExplosionResist = 0;
	public string				ExplosionAffect = string.Empty;

    public ObscuredInt			BackAttackable = 0;
    public string 				resource = string.Empty;
    public string 				icon = string.Empty;

    /// <summary>
    /// Copies field by field. Each int to ObscuredInt assignment goes through the implicit
    /// conversion, and Ability is filled through Init on the instance the field initializer already
    /// created.
    /// </summary>
    public SecureSDataMonster( SDataMonster data )
    {
		Index 			= data.Index;
		Name 			= data.Name;
		Group 			= data.Group;
		Level 			= data.Level;
		Tribe 			= data.Tribe;
		ElementType 	= data.ElementType;
		AbnormalType 	= data.AbnormalType;
		GuardLevel 		= data.GuardLevel;
		MaxHP 			= data.MaxHP;

		Ability.Init( data.Ability );

		GroggyResist	= data.GroggyResist;
		GroggyAffect	= data.GroggyAffect;
		StunResist 		= data.StunResist;
		StunAffect 		= data.StunAffect;
		WeakResist 		= data.WeakResist;
		WeakAffect 		= data.WeakAffect;
		PoisonResist 	= data.PoisonResist;
		PoisonAffect 	= data.PoisonAffect;
		ExplosionResist = data.ExplosionResist;
		ExplosionAffect = data.ExplosionAffect;

		BackAttackable	= data.BackAttackable;
        resource 		= data.resource;
        icon 			= data.icon;
	}
}

public class ComSDataMonster : MonoBehaviour 
{
	public string				fileName = "SystemData_Monster.xls";
	public List<SDataMonster>	dataInfoList = new List<SDataMonster>();
}
