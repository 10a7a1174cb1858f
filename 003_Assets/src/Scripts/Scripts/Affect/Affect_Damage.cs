/*
 * Computes one hit's damage from a creator to a target and hands the result to the target through
 * OnDamage. Act runs CalculateDamage, which combines attack, element, guard, level, critical,
 * distance and berserker factors into physicalDamage, then derives groggy and abnormal amounts.
 * The results live in fields, so the getters report the last calculation. DecreaseDamage scales
 * those stored results afterwards, and Copy moves them into another instance.
 */
using UnityEngine;

public class Affect_Damage : Affect
{
    protected int strength;
    protected int guardLevel;
    protected float physicalDamage;
    protected float groggyDamage;
	protected bool isCritical;
    protected float[] abnormalDamage = new float[4];

    /// <summary>
    /// An invincible target returns at once and leaves the fields as they were. Rates from
    /// affectData are in units of 1/10000, so 10000 means 100%.
    /// </summary>
    protected virtual void CalculateDamage()
	{
        if (target.HP.IsInvincible)
        {
            return;
        }

	    float attack_power = creator.GetAttackPower() * ((int)affectData.AttackRate * 0.0001f);

		float defense_power = target.GetDefensePower() * ((int)affectData.DefenseRate * 0.0001f);
        // Defense becomes a fraction capped at 90%. For example, a defense power of 5000 gives
        // 0.5, which halves attack power, and 20000 is clamped to 0.9.
        float defense_attenuation = defense_power * 0.0001f;
        defense_attenuation = Mathf.Clamp(defense_attenuation, 0f, 0.90f);

        float physical_damage = attack_power * (1f - defense_attenuation);

		float element_power = creator.GetElementPower() * ((int)affectData.ElementRate * 0.0001f);

        float element_resist = target.GetElementResist(creator.ElementType);
        float element_attenuation = element_resist * 0.0001f;
        // Resist may be negative and then raises damage by up to 90%; a resist of -3000 gives 1.3
        // times element power.
        element_attenuation = Mathf.Clamp(element_attenuation, -0.90f, 0.90f);

        float element_damage = element_power * (1f - element_attenuation);

        guardLevel = 0;

        if ((int)affectData.Defensible > 0)
        {
            // guardLevel stays 0 when the affect can't be defended, so the unguarded branch below
            // runs.
            guardLevel = target.TryGuard(creator);

            if (guardLevel > 0)
            {
                // A guarded hit keeps only the share given by GetIntensity. A guard attack level
                // of 5 against guard level 2 gives strength 3, which keeps 20%.
                strength = (int)affectData.GuardAttackLevel - guardLevel;

                physicalDamage = (physical_damage + element_damage) * GetIntensity(strength);
            }
        }

        if (guardLevel <= 0)
        {
            strength = (int)affectData.NormalAttackLevel - (int)target.Ability.DefenseLevel;

            physicalDamage = physical_damage + element_damage;
        }

        // Each level of difference is worth 5%, clamped to -50%..+100%. Creator level 30 against
        // target level 10 gives 1.0, which doubles damage.
        float level_ratio = (creator.Level - target.Level) * 0.05f;
        level_ratio = Mathf.Clamp(level_ratio, -0.5f, 1.0f);

        physicalDamage *= 1.0f + level_ratio;
        
		isCritical = false;
		if (Util.CheckProbability(creator.GetCriticalRate()))
		{
            physicalDamage += physicalDamage * 0.3f;
            isCritical = true;
		}

		ApplyOptimalDistance((float)affectData.OptimalDistance);

        physicalDamage += physicalDamage * creator.GetBerserkerPower();

        // Flooring after all the multipliers keeps the stored damage a whole number.
        physicalDamage = Mathf.Floor(physicalDamage);

        // Guarded hits return here, so their groggy and abnormal values are not recalculated.
        if (guardLevel > 0)
        {
            return;
        }

        // Immunity is taken from 1 and floored at 0, so immunity of 1 or more cancels abnormal
        // power.
        float abnormal_immune = 1f - target.GetAbnormalImmune(creator.AbnormalType);
        abnormal_immune = Mathf.Max(0.0f, abnormal_immune);

        float abnormal_power = creator.GetAbnormalPower() * abnormal_immune * ((int)affectData.AbnormalRate * 0.0001f);

        switch (creator.AbnormalType)
        {
            case AbnormalType.Stun:
            case AbnormalType.Weak:
            case AbnormalType.Poison:
            case AbnormalType.Explosion:
                // The slot index is the enum value, and the array has four slots.
                abnormalDamage[(int)creator.AbnormalType] = abnormal_power;
                break;
        }

        CalculateGroggy(physicalDamage);
    }

    /// <summary>
    /// Scales damage by how far the edge-to-edge distance is from the optimal one, losing 10% per
    /// half unit down to 50%. For example, optimal 3 and distance 4.2 give a gap of 1.2 and a
    /// factor of 0.8.
    /// </summary>
    private void ApplyOptimalDistance(float optimal_distance)
    {
        if (optimal_distance <= 0f)
        {
            return;
        }

        float distance = Util.GetDistanceBetweenController(creator, target);
        
        // Removing both colliders' x extents measures roughly between surfaces; the gap is clamped
        // to 0 when they overlap.
        distance -= creator.collider.bounds.extents.x;
        distance -= target.collider.bounds.extents.x;

        distance = Mathf.Max(distance, 0f);

        float optimal_diff = Mathf.Abs(distance - optimal_distance);

        if (optimal_diff < 0.5f)
        {
            physicalDamage *= 1f;
        }
        else if (optimal_diff < 1f)
        {
            physicalDamage *= 0.9f;
        }
        else if (optimal_diff < 1.5f)
        {
            physicalDamage *= 0.8f;
        }
        else if (optimal_diff < 2f)
        {
            physicalDamage *= 0.7f;
        }
        else if (optimal_diff < 2.5f)
        {
            physicalDamage *= 0.6f;
        }
        else
        {
            physicalDamage *= 0.5f;
        }
    }

    protected void CalculateGroggy(float physical_damage)
    {
        float groggy_damage = physical_damage;
        // The AddGroggyPower value is in 1/10000 units, so 2000 adds 20%.
        groggy_damage += groggy_damage * (creator.Ability.GetSkillValue(SkillType.AddGroggyPower) * 0.0001f);

        groggyDamage = groggy_damage;
    }

	/// <summary>
	/// Maps strength to a damage share: 0 or less gives 0, 1 gives 5%, 2 gives 10%, 3–9 gives 20%,
	/// and 10 or more gives 50%.
	/// </summary>
	protected float GetIntensity(int strength)
	{
		if (strength <= 0)
		{
			return 0.0f;
		}
		else if (strength == 1)
		{
			return 0.05f;
		}
		else if (strength == 2)
		{
			return 0.1f;
		}
		else if (3 <= strength && strength <= 9)
		{
			return 0.2f;
		}

		return 0.5f;
	}

    public int GetStrength()
    {
        return strength;
    }

    public int GetGuardLevel()
    {
        return guardLevel;
    }

    public float GetPhysicalDamage()
    {
        return physicalDamage;
    }

    public bool IsCritical()
    {
        return isCritical;
    }

    public float GetGroggyDamage()
    {
        return groggyDamage;
    }

    public float GetAbnormalDamage(AbnormalType type)
    {
        return abnormalDamage[(int)type];
    }

    public Vector3 GetHitDirection()
    {
        // Flattening y gives a horizontal direction from target to creator. When both share x and
        // z, it falls back to up so a zero vector is never normalized.
        Vector3 dir = creator.transform.position - target.transform.position;
        dir.y = 0;

        if (dir == Vector3.zero)
        {
            dir = Vector3.up;
        }

        return dir.normalized;
    }

    protected override void Act()
    {
        if (target != null)
        {
            // Damage has to be computed before OnDamage, because the target reads it back through
            // the getters.
            CalculateDamage();
            target.OnDamage(this);
        }
    }

	public override void Copy(Affect info)
	{
		// Only an Affect_Damage source is copied; any other type leaves this instance unchanged.
		Affect_Damage other = info as Affect_Damage;
        if (other != null)
        {
            base.Copy(other);
            strength = other.strength;
            physicalDamage = other.physicalDamage;
            groggyDamage = other.groggyDamage;

            for (int idx = 0; idx < 4; ++idx)
            {
                abnormalDamage[idx] = other.abnormalDamage[idx];
            }
        }
    }

    /// <summary>
    /// percent is in 1/10000 units and multiplies rather than subtracts, so 7000 keeps 70% of each
    /// amount.
    /// </summary>
    public void DecreaseDamage(int percent)
    {
        physicalDamage *= (percent * 0.0001f);
        groggyDamage *= (percent * 0.0001f);

        for (int idx = 0; idx < 4; ++idx)
        {
            abnormalDamage[idx] *= (percent * 0.0001f);
        }
    }
}
