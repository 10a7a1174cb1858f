/*
 * Skill tab of the inventory screen: builds the skill list on Init and refreshes Barracks
 * information before base selection.
 */
using UnityEngine;

public class InventorySkillTabControl : PlayerSkillTabControl 
{
	private Barracks barracks;
	public override void Wake()
	{
		barracks = GameObject.FindObjectOfType<Barracks>();
	
		base.Wake();
	}
	public override void Init()
	{
		base.Init();
		SetSkillList();
	}
	public override void Select()
	{
		barracks.SetInformation();
		base.Select();
	}
	
}
