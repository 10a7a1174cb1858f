/*
 * A MonoBehaviour that only holds a set of GameObject prefab references assigned in the Unity
 * inspector; it has no logic, so any field left unassigned reads as null for code that uses it.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using KGFUtils;
using CodeStage.AntiCheat.ObscuredTypes;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class ComSDataPrefabList : MonoBehaviour 
{
	public GameObject achievementPrefab;
	public GameObject playerPrefab;
	public GameObject playerActionPrefab;
	public GameObject playerSkillPrefab;
	public GameObject playerAffectPrefab;
	public GameObject npcPrefab;
	public GameObject monsterPrefab;
	public GameObject monsterActionPrefab;
	public GameObject monsterAffectPrefab;
	public GameObject itemPrefab;
	public GameObject recipePrefab;
	public GameObject popupPrefab;
	public GameObject questPrefab;
    public GameObject localizePrefab;
}
