/*
 * Defines a serializable localization row of four strings, plus a MonoBehaviour that pairs a
 * default spreadsheet file name with an inspector-editable list of those rows.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataLocalize
{
	public string	Keyword;
	public string	Name;
	public string	Contents;
	public string	Tooltip;
}

public class ComSDataLocalize: MonoBehaviour 
{
	public string				fileName = "SystemData_Localize_KR.xls";
	public List<SDataLocalize>	dataInfoList = new List<SDataLocalize>();
}
