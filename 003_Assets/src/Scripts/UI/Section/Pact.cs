/*
 * Drives the blood pact section. It shows the pact panel, or, once the player holds the pact, the
 * corrupt panel with the salvation view. StartSalvation checks bone funds and hiding state and
 * sends any popup answer to OnStartSalvation. OnStartSalvation picks a quest and asks the server
 * to create the match, and OnCreateSalvation stores the quest and the reply on GameMgr and
 * switches to the game.
 */
using UnityEngine;
using System;
using BMNet;
using ES2Types;

public class Pact : Section
{
	public dfPanel pactPanel;
	public dfPanel corruptPanel;
	public BloodPact bloodPact;
	private SDataQuest cur_quest;
		
	protected override void SetTitle()
	{
		CampMgr.Instance.SetTitle("BLOODPACT");
	}
	
	public override void ViewSection()
	{
		base.ViewSection();
		if (Player.Instance.BLOODPACT)
		{
			this.ViewBloodPact(false);
			bloodPact.SetSalvation();
		}
		else
		{
			this.ViewBloodPact(true);
		}
	}
	
	protected override void Clear()
	{
		pactPanel.IsVisible = false;
		corruptPanel.IsVisible = false;
		bloodPact.Clear();
	}												
	
	public void BloodPact()
	{
		WebController.Instance.BloodPact(this.OnBloodPact);
	}
	
	public void OnBloodPact<T>(T data)
	{
		this.ViewBloodPact(false);
		bloodPact.SetSalvation();
	}
	
	/// <summary>
	/// 	계약 뷰.
	/// </summary>
	private void ViewBloodPact(bool visible)
	{
		pactPanel.IsVisible = visible;	
		corruptPanel.IsVisible = !visible;
	}

	/// <summary>
	/// 	구원 시작.
	/// </summary>
	public void StartSalvation()
	{
		var item = SystemDataMgr.Instance.ItemMgr.Find(96002);
		if (Player.Instance.Bone < item.BuyPrice)
		{
			var popup = PopupMgr.AddPopup(PopupType.ONE, this.OnStartSalvation);
			popup.SetData<string>("SHORTAGEBONE");
		}
		else if (Player.Instance.IsHiding)
		{
			var popup = PopupMgr.AddPopup(PopupType.CLOSE, this.OnStartSalvation);
			popup.SetData<string>("CANCELHIDE");
		}
		else 
		{
			this.OnStartSalvation(true);
		}
	}
	
	/// <summary>
	/// 	구원 시작 팝업 응답.
	/// </summary>
	private void OnStartSalvation(bool is_ok)
	{
		if (is_ok)
		{
			// Integer Random.Range excludes the upper bound, so the index is 29700, 29701 or
			// 29702; it is then joined with 1 to form the quest lookup key.
			var quest_index = UnityEngine.Random.Range(29700, 29703);
			this.cur_quest = SystemDataMgr.Instance.QuestMgr.Find(Util.AppendString(quest_index, 1));
			WebController.Instance.CreateSalvation(this.cur_quest.Index, this.cur_quest.QuestLevel, 10, this.OnCreateSalvation);
		}
	}
	
	/// <summary>
	/// 	구원 시작 응답.
	/// </summary>
	private void OnCreateSalvation<T>(T data)
	{
		// The FIRSTSALVATION flag is cleared and saved before leaving the camp.
		SaveDataMgr.WriteUserData("?tag=FIRSTSALVATION", false);
		SaveDataMgr.SaveUserData();
		
		var res_match = data as Res_BloodPactMatchStart;
		GameMgr.quest_data = this.cur_quest;
		GameMgr.salvation = res_match;
		CampMgr.Instance.GoToGame();
	}
}
