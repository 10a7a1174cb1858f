/*
 * Base for timed effects that one controller puts on another. Init reads the effect data, splits
 * its hold time into per-dot intervals, and attaches a pooled particle to the target or to one of
 * its named dummies. Apply counts down with Time.deltaTime, runs the subclass's Act once per
 * interval, and returns true when every dot is spent. Stop ends the effect early and lets go of
 * the particle. Subclasses supply Act and may extend Stop to undo what Act did.
 */
using UnityEngine;

public abstract class Affect
{
    protected MoveController creator;		// 공격주체
    protected MoveController target;			// 타겟 오브젝트
    protected SecureSDataAffect affectData;
    protected int dotCount;					// DOT 횟수
    protected float hold_TimePerDot;			// Hold Time Per Dot
    protected float remainTime;					// Remain Time Per Dot

    protected GameObject effect;

    protected ActionType actionType = ActionType.None;

    public MoveController Creator
	{
		get { return creator; }
	}

	/// <summary>
	/// More than one dot means the effect repeats across its hold time instead of acting once.
	/// </summary>
	public bool IsDot
	{
        get 
        {
            if ((int)affectData.NumDot > 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
	}
    
    public virtual void Init(MoveController creator, MoveController target, ActionType action_type, SecureSDataAffect affect_data)
	{
		this.creator = creator;
		this.target = target;
		affectData = affect_data;
		this.actionType = action_type;

        // A positive hold time is split evenly over the dots; HoldTime 3 with NumDot 3 acts once a
        // second. A zero hold time acts once, immediately.
        if ((float)affectData.HoldTime > 0f)
        {
            dotCount = (int)affectData.NumDot;
            hold_TimePerDot = (float)affectData.HoldTime / dotCount;
        }
        else
        {
            dotCount = 1;
            hold_TimePerDot = 0.0f;
        }

        GameObject effect_prefab = affectData.GetEffectPrefab();
        if (effect_prefab != null)
		{
			Transform parent_transform = target.transform;
            // The particle attaches to the named dummy when one is given and found, otherwise to
            // the target itself. It is zeroed locally so it follows that transform.
            if (affectData.EffectDummyName != string.Empty && target.CharacterAnimation != null)
			{
				Transform dummy_transform = target.CharacterAnimation.GetDummyObject(affectData.EffectDummyName);
				if (dummy_transform != null)
				{
					parent_transform = dummy_transform;
				}
			}

            effect = Pools.SpawnParticle(creator.GUID, effect_prefab, parent_transform.position, parent_transform.rotation);
			if (effect != null)
			{
				effect.transform.parent = parent_transform;
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localRotation = Quaternion.identity;
                effect.SetActive(true);
			}
		}
    }

    /// <summary>
    /// Trace with 3 dots of 1 s: the first call acts and waits 1 s, and this repeats twice. The
    /// call after the third wait finds no dots left and returns true. With no hold time, the single
    /// act and the true result happen on the same call.
    /// </summary>
    public virtual bool Apply()
    {
        if (remainTime <= 0)
        {
            if (dotCount > 0)
            {
                --dotCount;

                Act();

                remainTime = hold_TimePerDot;

                if (remainTime <= 0f && dotCount <= 0)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        else
        {
            remainTime -= Time.deltaTime;
        }

        return false;
    }

	/// <summary>
	/// dotCount -1 with no remaining time makes any later Apply return true at once. A particle
	/// carrying an ObjectDestructor is only detached and left in place; any other is destroyed.
	/// </summary>
	public virtual void Stop()
	{
        dotCount = -1;
        remainTime = 0f;
        hold_TimePerDot = 0f;

		if (effect != null)
		{
			ObjectDestructor destructor = effect.GetComponent<ObjectDestructor>();
			if (destructor != null)
			{
				effect.transform.parent = null;
			}
			else
			{
                Object.Destroy(effect.gameObject);
			}

			effect = null;
		}
	}

	public AffectType GetAffectType()
	{
		if (affectData != null)
		{
			return affectData.Type;
		}

		return AffectType.None;
	}

	public ActionType GetActionType()
	{
		return actionType;
	}

	public DestructionType GetDestructionType()
	{
		if (affectData != null)
		{
			return affectData.DestructionType;
		}

		return DestructionType.None;
	}

	protected abstract void Act();

    /// <summary>
    /// Init runs first, so the copy spawns its own particle; the countdown is then taken over so
    /// the copy resumes where the source was.
    /// </summary>
    public virtual void Copy(Affect info)
    {
        Init(info.creator, info.target, info.actionType, info.affectData);
        dotCount = info.dotCount;
        hold_TimePerDot = info.hold_TimePerDot;
        remainTime = info.remainTime;
    }
}
