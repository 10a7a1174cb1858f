/*
 * NPC rows exist in two forms: a plain serializable record listed on a MonoBehaviour with its
 * spreadsheet name, and a copy built field by field from a plain record that stores the numeric
 * stats as ObscuredInt values.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataNPC
{
	public int				Index;
	public int				Level;
	public int				Weapon;
	public int				Head;
	public int				Upper;
	public int				Lower;
	public int				Gloves;
	public int				Boots;
	public int				Ring;
	public int				Necklace;
	public int				Bracelet;
	public SkillType		Buff;
}

/// <summary>
/// Only Index and Buff stay unobscured; every other int field is converted to ObscuredInt on
/// assignment.
/// </summary>
public class SecureSDataNPC
{
	public int				Index;
	public ObscuredInt		Level;
	public ObscuredInt		Weapon;
	public ObscuredInt		Head;
	public ObscuredInt		Upper;
	public ObscuredInt		Lower;
	public ObscuredInt		Gloves;
	public ObscuredInt		Boots;
	public ObscuredInt		Ring;
	public ObscuredInt		Necklace;
	public ObscuredInt		Bracelet;
	public SkillType		Buff;

	
    /// <summary>
    /// A null data argument throws NullReferenceException, and later changes to data are not
    /// reflected in this copy.
    /// </summary>
    public SecureSDataNPC( SDataNPC data )
    {
		Index 			= data.Index;
		Level 			= data.Level;
		Weapon 			= data.Weapon;
		Head 			= data.Head;
		Upper 			= data.Upper;
		Lower 			= data.Lower;
		Gloves 			= data.Gloves;
		Boots 			= data.Boots;
		Ring 			= data.Ring;
		Necklace 		= data.Necklace;
		Bracelet 		= data.Bracelet;
		Buff 			= data.Buff;
	}
}

public class ComSDataNPC : MonoBehaviour 
{
	public string				fileName = "SystemData_NPC.xls";
	public List<SDataNPC>		dataInfoList = new List<SDataNPC>();
}
