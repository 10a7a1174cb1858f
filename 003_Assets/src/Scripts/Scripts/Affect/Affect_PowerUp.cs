/*
 * Adds a bonus to attack, element and abnormal power, each a share of its current value at its own
 * rate in ten-thousandths. For example, AttackRate 2000 on 500 attack adds 100. Stop removes the
 * bonus held from the last Act.
 */
using UnityEngine;

public class Affect_PowerUp : Affect
{
    private SecureAbility powerUp;

    public override void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
    {
        base.Init(creator, target, action_type, affect_data);
    }

    protected override void Act()
    {
        powerUp = new SecureAbility();
        powerUp.AttackPower = (float)target.Ability.AttackPower * ((int)affectData.AttackRate * 0.0001f);
        powerUp.ElementPower = (float)target.Ability.ElementPower * ((int)affectData.ElementRate * 0.0001f);
        powerUp.AbnormalPower = (float)target.Ability.AbnormalPower * ((int)affectData.AbnormalRate * 0.0001f);

        target.Ability.Add(powerUp);
    }

    public override void Stop()
    {
        base.Stop();

        target.Ability.Remove(powerUp);
    }
}
