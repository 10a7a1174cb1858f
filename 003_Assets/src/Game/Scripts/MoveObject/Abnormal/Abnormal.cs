/*
 * Tracks a buildup gauge for one abnormal status. OnDamage subtracts the type-specific abnormal
 * damage from curValue, and once the gauge falls below zero, Activate builds the matching affect
 * and hands it to the owner. Init must run before SetAffectData, because SetAffectData reads
 * owner.GUID. While the status is active, further hits are ignored until DeActivate, reached
 * through Reset or OnDie, refills the gauge to maxValue and clears the flag.
 */
using UnityEngine;

public class Abnormal
{
	public float maxValue = 1000.0f;
	protected float curValue = 1000.0f;

	SecureSDataAffect affectData = null;
	protected MoveController owner = null;
	bool isActivate = false;

	protected AbnormalType type = AbnormalType.None;

	#region Fuctions
	public bool IsActivate
	{
		get { return isActivate; }
	}

	public void Init(MoveController owner, AbnormalType type, float max)
	{
		this.owner = owner;
		this.type = type;
		this.maxValue = max;
	}

	public void Reset()
	{
		DeActivate();
	}

	public void SetAffectData(SecureSDataAffect affect_data)
	{
		affectData = affect_data;
		if (affectData != null)
			affectData.Init(owner.GUID);
	}

	protected void Activate(MoveController creator)
	{
		if (owner.HP.IsAlive == false)
			return;

		Affect affect = CreateAffect(creator, affectData);
		// With no affect data, or a type that has no case, nothing is added and the flag stays
		// false.
		if (affect != null)
		{
			isActivate = true;
			owner.AddAffect(affect);
		}
	}

	public void DeActivate()
	{
		curValue = maxValue;
		isActivate = false;
	}

	Affect CreateAffect(MoveController creator, SecureSDataAffect affect_data)
	{
		if (affect_data != null)
		{
			Affect affect = null;
			switch (type)
			{
				case AbnormalType.Stun:
					{
						affect = new Affect_Stun();
						affect.Init(owner, owner, ActionType.None, affect_data);
					}
					break;
				case AbnormalType.Weak:
					{
						affect = new Affect_Weak();
						affect.Init(owner, owner, ActionType.None, affect_data);
					}
					break;
				case AbnormalType.Poison:
					{
						affect = new Affect_Poison();
						affect.Init(owner, owner, ActionType.None, affect_data);
					}
					break;
				case AbnormalType.Explosion:
					{
						affect = new Affect_Explosion();
						// Only the explosion credits the creator of the damage; the other types
						// use the owner as both source and target.
						affect.Init(creator, owner, ActionType.None, affect_data);
					}
					break;
				default:
					return null;
			}
			return affect;
		}
		return null;
	}

	public void OnDamage(Affect_Damage affect)
	{
		if (isActivate)		// 현재 비정상 상태 걸려있으면 리턴
			return;

		// A maxValue of 0 or less never drains the gauge. Activation needs a value strictly below
		// zero: with 100 and hits of 50, the second hit leaves exactly 0 and only the third one
		// triggers.
		if (maxValue > 0)
			curValue -= affect.GetAbnormalDamage(type);

		if (curValue < 0.0f)
		{
			curValue = 0.0f;
			Activate(affect.Creator);
		}
	}

	public void OnDie()
	{
		DeActivate();
	}
	#endregion	// Functions
}
