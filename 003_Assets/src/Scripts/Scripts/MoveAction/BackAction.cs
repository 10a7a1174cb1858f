using UnityEngine;

// hits the one grabbed from behind (the back attack)
public class BackAction : ActionBase
{
	public override void Init(MoveController creator, MoveController target, SecureSDataAction action_data)
	{
		base.Init(creator, target, action_data);

		if (target != null)
			Hit(target);
	}

	protected override bool Detects
	{
		get { return false; }
	}
}
