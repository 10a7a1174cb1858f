/*
 * Makes the target invincible for the whole hold time on each act. Stop is inherited and does not
 * end the invincibility.
 */
using UnityEngine;

public class Affect_Invincible : Affect
{
	public override void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
	{
		base.Init(creator, target, action_type, affect_data);
	}

	protected override void Act()
	{
        target.Invincible((float)affectData.HoldTime);
	}
}
