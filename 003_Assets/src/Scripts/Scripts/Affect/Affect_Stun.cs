/*
 * Stuns the target for the full hold time on each act. Stop releases the stun and also deactivates
 * the target's Stun abnormal status.
 */
using UnityEngine;

public class Affect_Stun : Affect
{
	public override void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
	{
		base.Init(creator, target, action_type, affect_data);
	}

	protected override void Act()
	{
        target.MakeStun((float)affectData.HoldTime);
	}

	public override void Stop()
	{
		base.Stop();
		target.ReleaseStun();

        if (target.Status != null)
        {
            Abnormal abnormal = target.Status.GetAbnormal(AbnormalType.Stun);
            if (abnormal != null)
            {
                abnormal.DeActivate();
            }
        }
	}
}
