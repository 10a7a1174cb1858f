/*
 * Holds per-level player stats. SDataPlayer rows live in ComSDataPlayer.dataInfoList.
 * SecureSDataPlayer copies one row with every field, Level included, converted to ObscuredInt.
 * Nothing is checked during the copy, so Start_Exp and End_Exp keep whatever span the row gave.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataPlayer
{
	public int				Level;
	public int				Start_Exp;
	public int				End_Exp;
	public int				Max_HP;
	public int				Max_ST;
	public int				Max_ST_Recover;
	public int				StunResist;
	public int				WeakResist;
	public int				PoisonResist;
	public int				ExplosionResist;
}

public class SecureSDataPlayer
{
	public ObscuredInt		Level;
	public ObscuredInt		Start_Exp;
	public ObscuredInt		End_Exp;
	public ObscuredInt		Max_HP;
	public ObscuredInt		Max_ST;
	public ObscuredInt		Max_ST_Recover;
	public ObscuredInt		StunResist;
	public ObscuredInt		WeakResist;
	public ObscuredInt		PoisonResist;
	public ObscuredInt		ExplosionResist;

	
    /// <summary>
    /// Each assignment uses ObscuredInt's implicit conversion from int, and the source row is left
    /// unchanged.
    /// </summary>
    public SecureSDataPlayer( SDataPlayer data )
    {
		Level 			= data.Level;
		Start_Exp 		= data.Start_Exp;
		End_Exp 		= data.End_Exp;
		Max_HP 			= data.Max_HP;
		Max_ST 			= data.Max_ST;
		Max_ST_Recover	= data.Max_ST_Recover;
		StunResist 		= data.StunResist;
		WeakResist 		= data.WeakResist;
		PoisonResist 	= data.PoisonResist;
		ExplosionResist = data.ExplosionResist;
	}
}

public class ComSDataPlayer : MonoBehaviour 
{
	public string				fileName = "SystemData_Player.xls";
	public List<SDataPlayer>	dataInfoList = new List<SDataPlayer>();
}
