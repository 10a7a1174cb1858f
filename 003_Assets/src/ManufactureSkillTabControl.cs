/*
 * Skill tab for the manufacture screen: it fills the skill list after base setup and refreshes the
 * scene's Manufacture before the base tab selects.
 */
using BMNet;
using UnityEngine;

public class ManufactureSkillTabControl : PlayerSkillTabControl
{
	private Manufacture manufacture;

	public override void Wake()
	{
		manufacture = GameObject.FindObjectOfType<Manufacture>();
		base.Wake();
	}

	public override void Init()
	{
		base.Init();

		SetSkillList();
	}

	public override void Select()
	{
		manufacture.SetInformation();
		base.Select();
	}
}
