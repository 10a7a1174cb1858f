/*
 * Character creation screen that checks the typed nickname and then chains server calls. OnDecide
 * asks WebController to create the character with the chosen weapon type; its callback OnPrologue
 * creates a fixed first quest; that callback, OnCreateQuest, stores the response and pushes the
 * quest's game scene. GameMgr.quest_data is set before the quest request because OnCreateQuest
 * reads its Scene.
 */
using System;
using System.Collections.Generic;
using BMNet;
using Crosstales.BadWord;
using UnityEngine;

public class CreateCharacterGUI : MonoBehaviour
{
	public dfTextbox nickname;

	public TabController tabcontroller;

	/// <summary>
	/// Set only through WeaponType; if that is never called, the character is created with
	/// ItemType's zero value.
	/// </summary>
	private ItemType weapon;

	public int g_weapon = 30000;

	public int g_upper = 55000;

	public int g_under = 60000;

	public int g_head = 65000;

	public int g_gloves = 70000;

	public int g_boots = 75000;

	public int s_weapon = 35000;

	public int s_upper = 55000;

	public int s_under = 60000;

	public int s_head = 65000;

	public int s_gloves = 70000;

	public int s_boots = 75000;

	public int l_weapon = 40000;

	public int l_upper = 55000;

	public int l_under = 60000;

	public int l_head = 65000;

	public int l_gloves = 70000;

	public int l_boots = 75000;

	public ItemType WeaponType
	{
		set
		{
			weapon = value;
		}
	}

	private void Start()
	{
		nickname.Text = Util.LocalizedNameString("NICKNAME");
		nickname.EnterFocus += OnEnterFocus;
		tabcontroller.OnVisible();
	}

	/// <summary>
	/// Clears the localized placeholder so the player does not type after it.
	/// </summary>
	private void OnEnterFocus(object control, dfFocusEventArgs args)
	{
		nickname.Text = string.Empty;
	}

	public void OnDecide()
	{
		// Spaces are removed before validation, so "a b" is checked and sent as "ab".
		nickname.Text = nickname.Text.Replace(" ", string.Empty);
		string text = nickname.Text;
		// Rejects empty names, one-character names, names over 20 characters, the unchanged
		// placeholder and names the bad-word filter flags; for example "x" fails on length, while
		// a 20-character name passes.
		if ((string.IsNullOrEmpty(text) || text.Length <= 1 || text.Length > 20 || text.Equals(Util.LocalizedNameString("NICKNAME"))) || CheckBadWords(text))
		{
			nickname.Text = Util.LocalizedNameString("NICKNAME");
			Popup popup = PopupMgr.AddPopup(PopupType.ONE);
			popup.SetData("CANNOTUSENICKNAME");
		}
		else
		{
			WebController.Instance.CreateCharacter(nickname.Text, weapon, OnPrologue<object>);
		}
	}

	private bool CheckBadWords(string text)
	{
		List<string> list = new List<string>();
		list.Add("global");
		// If no stored language can be loaded, only the "global" word list is checked.
		byte value = 10;
		if (SaveDataMgr.LoadApplicationData("?tag=LOCALIZE", out value))
		{
			SystemLanguage systemLanguage = (SystemLanguage)value;
			if (systemLanguage == SystemLanguage.Korean)
			{
				list.Add("ko");
			}
			else
			{
				list.Add("en");
			}
		}
		return BadWordFilter.Contains(text, list.ToArray());
	}

	private void OnPrologue<T>(T data)
	{
		// The quest's own Index is sent to the server.
		SDataQuest sDataQuest = SystemDataMgr.Instance.QuestMgr.Find("200001");
		GameMgr.quest_data = sDataQuest;
		WebController.Instance.CreateQuest(sDataQuest.Index, 1, OnCreateQuest<object>);
	}

	private void OnCreateQuest<T>(T data)
	{
		GameMgr.quest = data as Res_CreateQuest;
		SceneMgr.Instance.PushScene(SCENE_ID.Scene_Game, GameMgr.quest_data.Scene);
	}
}
