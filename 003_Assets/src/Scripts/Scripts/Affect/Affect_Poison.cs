/*
 * Each dot deals damage equal to a share of the target's maximum health, in ten-thousandths.
 * PoisonRate 500 on 1000 maximum health deals 50, with groggy computed from 15. Stop also
 * deactivates the target's Poison abnormal status.
 */
using UnityEngine;

public class Affect_Poison : Affect_Damage
{
    public override void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
    {
        base.Init(creator, target, action_type, affect_data);
    }

    protected override void CalculateDamage()
    {
        physicalDamage = target.HP.maxHealth * (int)affectData.PoisonRate * 0.0001f;
        CalculateGroggy(physicalDamage * 0.3f);
    }

    protected override void Act()
    {
        if (target != null)
        {
            CalculateDamage();
            target.OnDamage(this);
        }
    }

    public override void Stop()
    {
        base.Stop();

        if (target.Status != null)
        {
            Abnormal abnormal = target.Status.GetAbnormal(AbnormalType.Poison);
            if (abnormal != null)
            {
                abnormal.DeActivate();
            }
        }
    }
}
