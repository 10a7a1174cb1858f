using UnityEngine;

// hits the boss whose part is held (the part attack)
public class BreakAction : ActionBase
{
	public override void Init(MoveController creator, MoveController target, SecureSDataAction action_data)
	{
		base.Init(creator, target, action_data);

		if (target != null && Hit(target))
			target.OnPart_Hit();
	}

	protected override bool Detects
	{
		get { return false; }
	}
}
