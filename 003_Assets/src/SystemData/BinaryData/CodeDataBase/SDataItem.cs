/*
 * Defines the item table in two forms. SDataItem and SDataItemLookup are the serializable rows
 * stored in lists on the ComSDataItem and ComSDataItemLookup components. SecureSDataItem and
 * SecureSDataItemLookup are runtime copies built from those rows. The copies keep GuardLevel and
 * skill values in ObscuredInt, an Anti-Cheat Toolkit type that holds values encoded in memory, and
 * keep abilities in SecureAbility. Building a SecureSDataItem also builds its lookup copy, so each
 * row needs a non-null Lookup.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;
using BMNet;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataItem
{
    public int				Index;
    public ItemCategory		Category;
    public ItemType			Type;
    public string			Group;
    public string			SubGroup;
    public int 				Grade;
    /// <summary>
    /// Buy and sell types start as None unless the row sets them.
    /// </summary>
    public TradeType		BuyType = TradeType.None;
    public int				BuyPrice;
    public TradeType		SellType = TradeType.None;
    public int				SellPrice;
    public int				MaxCount;
    public int				MaxGemSocket;
    public int				UpgradeExp;
    public int				UpgradeIndex;
    public string			Prefab = string.Empty;
    public string			Texture = string.Empty;
    public string			Normal = string.Empty;
    public string			IconName = string.Empty;
    public SDataItemLookup	Lookup;
}

public class SecureSDataItem
{
	public int				Index;
	public ItemCategory		Category;
	public ItemType			Type;
	public string			Group;
	public string			SubGroup;
	public int 				Grade;
	public TradeType		BuyType = TradeType.None;
	public int				BuyPrice;
	public TradeType		SellType = TradeType.None;
	public int				SellPrice;
	public int				MaxCount;
	public int				MaxGemSocket;
	public int				UpgradeExp;
	public int				UpgradeIndex;
	public string			Prefab = string.Empty;
	public string			Texture = string.Empty;
	public string			Normal = string.Empty;
	public string			IconName = string.Empty;
	public SecureSDataItemLookup	Lookup;

	/// <summary>
	/// Copies each field one to one, except Lookup, which is converted into a new
	/// SecureSDataItemLookup. A null data.Lookup makes that constructor throw when it reads the
	/// lookup's Index.
	/// </summary>
	public SecureSDataItem( SDataItem data )
    {
		Index 		= data.Index;
		Category 	= data.Category;
		Type 		= data.Type;
		Group 		= data.Group;
		SubGroup 	= data.SubGroup;
		Grade 		= data.Grade;
		BuyType 	= data.BuyType;
		BuyPrice 	= data.BuyPrice;
		SellType 	= data.SellType;
		SellPrice 	= data.SellPrice;
		MaxCount 	= data.MaxCount;
		MaxGemSocket = data.MaxGemSocket;
    	UpgradeExp  = data.UpgradeExp;
		UpgradeIndex = data.UpgradeIndex;
		Prefab 		= data.Prefab;
		Texture 	= data.Texture;
		Normal 		= data.Normal;
		IconName 	= data.IconName;
		Lookup 		= new SecureSDataItemLookup( data.Lookup );
	}
}

public class ComSDataItem : MonoBehaviour 
{
	public ComSDataItemLookup	lookup;
	public string				fileName = "SystemData_Item.xls";
	public List<SDataItem>		dataInfoList = new List<SDataItem>();
}

[Serializable]
public class SDataItemLookup
{
	[Serializable]
	public class SkillPoint
	{
		public SkillType	Type = SkillType.None;
		public int			Value;
	}

	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public int			   Index;
	public ElementType	   ElementType;
	public AbnormalType	   AbnormalType;
	public int			   GuardLevel;
	public Ability         Ability = new Ability();
	/// <summary>
	/// Fixed at three slots. The constructor fills each slot with a default SkillPoint, so code
	/// that reads all three finds no null entries.
	/// </summary>
	public SkillPoint[]    SkillPoints = new SkillPoint[3];
	
	public SDataItemLookup()
	{
		for( int i = 0; i < 3; ++i )
		{
			SkillPoints[i] = new SkillPoint();
		}
	}
}

public class SecureSDataItemLookup
{
	public class SkillPoint
	{
		public SkillType	Type = SkillType.None;
		/// <summary>
		/// ObscuredInt converts implicitly from int, which lets the constructor below assign plain
		/// int values.
		/// </summary>
		public ObscuredInt	Value = 0;
	}

	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public int				Index;
	public ElementType		ElementType;
	public AbnormalType		AbnormalType;
	public ObscuredInt		GuardLevel = 0;
	public SecureAbility	Ability = new SecureAbility();
	public SkillPoint[]		SkillPoints = new SkillPoint[3];

	
    /// <summary>
    /// Reads exactly three SkillPoints from the source, so the source array must hold at least
    /// three non-null entries. A fresh SkillPoint is made for each slot rather than sharing the
    /// source objects.
    /// </summary>
    public SecureSDataItemLookup( SDataItemLookup data )
    {
		Index 			= data.Index;
		ElementType 	= data.ElementType;
		AbnormalType 	= data.AbnormalType;
		GuardLevel 		= data.GuardLevel;

		// Ability already exists from its field initializer, and Init fills it from the plain
		// Ability.
		Ability.Init( data.Ability );

		for ( int i = 0; i < 3; ++i )
		{
			SkillPoints[i] = new SkillPoint();
			SkillPoints[i].Type 	= data.SkillPoints[i].Type;
			SkillPoints[i].Value 	= data.SkillPoints[i].Value;
		}
	}
}

public class ComSDataItemLookup : MonoBehaviour 
{
	public string fileName = "SystemData_ItemLookup.xls";
	public List<SDataItemLookup>	dataInfoList = new List<SDataItemLookup>();
	
	/// <summary>
	/// Scans the list and returns the first row whose Index matches, or null when none does. Rows
	/// with the same Index after the first are never reached.
	/// </summary>
	public SDataItemLookup Find(int index)
	{
		for( int i = 0, size = dataInfoList.Count; i < size; ++i )
		{
			var data = dataInfoList[i];

			if( data.Index == index )
			{
				return data;
			}
		}

		return null;
	}
}
