/*
 * Describes timing values keyed by popup type as a serializable row, plus a MonoBehaviour that
 * pairs a default spreadsheet name with an inspector-visible list of those rows.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[Serializable]
public class SDataPopup
{
    public PopupType    Type;
    public float        delay;
    public float        duration;
    public float        fade;
} 

public class ComSDataPopup : MonoBehaviour 
{
	public string				    fileName = "SystemData_Popup.xls";
	public List<SDataPopup>		    dataInfoList = new List<SDataPopup>();
}
