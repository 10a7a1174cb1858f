/*
 * A skill cooldown that copies its command from the parent VirtualSkill when none is set.
 */
using UnityEngine;

public class SkillCooltime : Cooltime {
	protected override void Start() {
		if (command == Command.None) {
			VirtualSkill vSkill = transform.parent.GetComponent<VirtualSkill>();
			command = vSkill.command;
		}
		base.Start();
	}
}
