/*
 * Declares recipe rows and the ComSDataRecipe component that lists them. Each row names a result,
 * the quest and achievement conditions, and up to three materials given by index and value.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataRecipe
{
	[Serializable]
	public class Material
	{
		public int				Index;
		public int				Value;
	}

	public int				Index;
	public int				Price;
	public int				MakeNeedLevel;
	public int				QuestIndex;
	public int				QuestLevel;
	public int				AchievementIndex;
	public int				AchievementGrade;
	public int				ResultIndex;
	public int				ResultCount;
	public RecipeType		ResultType;
	/// <summary>
	/// The array is sized three, but its elements start as null here.
	/// </summary>
	public Material[]		Materials = new Material[3];
}

public class ComSDataRecipe : MonoBehaviour 
{
	public string				fileName = "SystemData_Recipe.xls";
	public List<SDataRecipe>	dataInfoList = new List<SDataRecipe>();
}
