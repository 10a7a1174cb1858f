/*
 * Act builds the weaken ability and removes it from the target, and Stop adds it back. Weaken
 * holds WeakRate ten-thousandths of the current attack, defense and element; 2500 gives a quarter
 * of each. It also holds a fixed 2500 on each of four resistances. Stop also deactivates the Weak
 * abnormal status.
 */
using UnityEngine;

public class Affect_Weak : Affect
{
    private SecureAbility weaken;

    public override void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
	{
		base.Init(creator, target, action_type, affect_data);
	}

	protected override void Act()
	{
        weaken = new SecureAbility();
        float scale = (int)affectData.WeakRate * 0.0001f;
        weaken.AttackPower = (float)target.Ability.AttackPower * scale;
        weaken.DefensePower = (float)target.Ability.DefensePower * scale;
        weaken.ElementPower = (float)target.Ability.ElementPower * scale;

        weaken.FireResist = 2500;
        weaken.WindResist = 2500;
        weaken.ElectronicResist = 2500;
        weaken.DarknessResist = 2500;

        target.Ability.Remove(weaken);
	}

	public override void Stop()
	{
		base.Stop();
		target.Ability.Add(weaken);

        if (target.Status != null)
        {
            Abnormal abnormal = target.Status.GetAbnormal(AbnormalType.Weak);
            if (abnormal != null)
            {
                abnormal.DeActivate();
            }
        }
	}
}
