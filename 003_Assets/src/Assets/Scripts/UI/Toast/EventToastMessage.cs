/*
 * Builds an event toast for the current quest level. It looks up that level's keyword in the
 * localize data, replaces the quoted "WeaponType" token with the equipped weapon's item type,
 * splits the text into lines and sends them to PlayerHUD. OnVisibleToast retries every second
 * while the game process is None or WaitStart. gm is set in Start, so it must run first.
 */
using System;
using BMNet;
using UnityEngine;

public class EventToastMessage : MonoBehaviour
{
	public string[] keywords;

	private GameMgr gm;

	private void Start()
	{
		gm = Util.GetGameManager();
	}

	public void OnVisibleToast()
	{
		if (gm.CurProcess == GameMgr.GameProcess.None || gm.CurProcess == GameMgr.GameProcess.WaitStart)
		{
			Invoke("OnVisibleToast", 1f);
		}
		else
		{
			VisibleToast();
		}
	}

	private void VisibleToast()
	{
		string[] array = null;
		string index = string.Empty;
		// QuestLevel counts from 1: level 1 reads keywords[0], and a level above the array length
		// shows no toast.
		if (keywords != null && keywords.Length >= gm.QuestLevel)
		{
			index = keywords[gm.QuestLevel - 1];
		}
		if (!string.IsNullOrEmpty(index))
		{
			SDataLocalize sDataLocalize = SystemDataMgr.Instance.LocalizeMgr.Find(index);
			if (sDataLocalize != null)
			{
				string text = sDataLocalize.Contents;
				if (text.Contains("\"WeaponType\""))
				{
					InventoryData equippedItem = Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Weapons);
					SecureSDataItem secureSDataItem = SystemDataMgr.Instance.ItemMgr.Find(equippedItem.item_index);
					text = text.Replace("\"WeaponType\"", secureSDataItem.Type.ToString());
				}
				array = text.Split('\n');
			}
			if (array != null)
			{
				PlayerHUD.Instance.AddEventToast(array);
			}
		}
	}

	public void OnHideToast()
	{
		PlayerHUD.Instance.RemoveEventToast();
	}
}
