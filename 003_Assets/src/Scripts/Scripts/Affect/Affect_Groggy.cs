/*
 * Makes the target groggy for the full hold time on each act, and releases the grogginess when
 * stopped.
 */
using UnityEngine;

public class Affect_Groggy : Affect
{
	public override void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
	{
		base.Init(creator, target, action_type, affect_data);
	}

	protected override void Act()
	{
        target.MakeGroggy((float)affectData.HoldTime);
	}

	public override void Stop()
	{
		base.Stop();
		target.ReleaseGroggy();
	}
}
