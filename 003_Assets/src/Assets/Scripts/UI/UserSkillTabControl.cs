/*
 * Skill tab filled from the BloodPact user's worn items. Init clears skills_point, adds each worn
 * item's skill points into it and builds the list. The BloodPact is found once and then cached.
 * Select refreshes the pact's information before the base selection.
 */
using System.Linq;
using BMNet;
using UnityEngine;

public class UserSkillTabControl : SkillTabControl
{
	private BloodPact pact;

	public UserSkillTabControl()
		: base()
	{
	}

	public override void Init()
	{
		base.Init();
		if (pact == null)
		{
			pact = FindObjectOfType<BloodPact>();
		}
		skill_info.Init();
		skill_info.SetData(pact.User.wear_item);
		skills_point.Clear();
		int length = pact.User.wear_item.Count;
		for (int i = 0; i < length; i++)
		{
			WearItemData item = pact.User.wear_item[i];
			AbilityCalculator.GetSkillPoint(item, ref skills_point);
		}
		SetSkillList();
	}

	public override void Select()
	{
		pact.SetInformation();
		base.Select();
	}
}
