/*
 * Raises the target's defense by a share of its current defense. Rates count in ten-thousandths,
 * so DefenseRate 1000 on 200 defense adds 20. Stop removes the bonus held from the last Act.
 */
using UnityEngine;

public class Affect_DefenseUp : Affect
{
    private SecureAbility defenseUp;

    public override void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
    {
        base.Init(creator, target, action_type, affect_data);
    }

    protected override void Act()
    {
        defenseUp = new SecureAbility();
        defenseUp.DefensePower = (float)target.Ability.DefensePower * ((int)affectData.DefenseRate * 0.0001f);

        target.Ability.Add(defenseUp);
    }

    public override void Stop()
    {
        base.Stop();

        target.Ability.Remove(defenseUp);
    }
}
