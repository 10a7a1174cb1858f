/*
 * Tracks abnormal states and a groggy gauge for a MoveController. Init builds one Abnormal each
 * for Stun, Weak, Poison and Explosion on first use, so the public entry points call it first.
 * OnDamage forwards each hit to the abnormals and then adds groggy damage. Crossing MaxGroggy
 * makes the owner groggy for the affect's hold time and adds an Affect_Groggy to it, and Update
 * ends the groggy state when that time runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class Status : MonoBehaviour
{
	public float MaxGroggy = 0.0f;

	MoveController owner;
	Dictionary<AbnormalType, Abnormal> abnormals = null;
	SecureSDataAffect groggyAffect = null;
	float groggy = 0.0f;
	bool isGroggy = false;
	float groggyEnd = 0.0f;

	public bool IsGroggy
	{
		get { return isGroggy; }
	}

	/// <summary>
	/// Runs only once: a non-null dictionary means it is already built.
	/// </summary>
	void Init()
	{
		if (abnormals != null)
			return;

		owner = GetComponent<MoveController>();
		abnormals = new Dictionary<AbnormalType, Abnormal>();
		foreach (AbnormalType type in new AbnormalType[] { AbnormalType.Stun, AbnormalType.Weak, AbnormalType.Poison, AbnormalType.Explosion })
		{
			Abnormal abnormal = new Abnormal();
			abnormal.Init(owner, type, 0.0f);
			abnormals.Add(type, abnormal);
		}
	}

	public Abnormal GetAbnormal(AbnormalType type)
	{
		Init();
		Abnormal abnormal = null;
		abnormals.TryGetValue(type, out abnormal);
		return abnormal;
	}

	public bool IsAbnormalActivate(AbnormalType type)
	{
		Abnormal abnormal = GetAbnormal(type);
		return abnormal != null && abnormal.IsActivate;
	}

	public void SetGroggyAffect(SecureSDataAffect affect_data)
	{
		Init();
		groggyAffect = affect_data;
		if (groggyAffect != null && owner != null)
			groggyAffect.Init(owner.GUID);
	}

	public void Reset()
	{
		Init();
		foreach (Abnormal abnormal in abnormals.Values)
			abnormal.Reset();
		EndGroggy();
	}

	public void OnDamage(Affect_Damage affect)
	{
		// owner is set only by Init, so damage that arrives before any Init call is ignored.
		if (affect == null || owner == null || !owner.HP.IsAlive)
			return;

		foreach (Abnormal abnormal in abnormals.Values)
			abnormal.OnDamage(affect);

		// The gauge does not fill while already groggy, when MaxGroggy is zero or less, or when
		// SetGroggyAffect has given no groggy affect.
		if (isGroggy || MaxGroggy <= 0.0f || groggyAffect == null)
			return;

		groggy += affect.GetGroggyDamage();
		// For example, with MaxGroggy 100 and hits of 40, the third hit brings the gauge to 120
		// and triggers groggy; EndGroggy later zeroes it.
		if (groggy >= MaxGroggy)
		{
			isGroggy = true;
			groggyEnd = Time.time + (float)groggyAffect.HoldTime;
			Affect_Groggy groggy_affect = new Affect_Groggy();
			groggy_affect.Init(affect.Creator, owner, ActionType.None, groggyAffect);
			owner.AddAffect(groggy_affect);
		}
	}

	void Update()
	{
		if (isGroggy && Time.time >= groggyEnd)
			EndGroggy();
	}

	public void OnDie()
	{
		Init();
		foreach (Abnormal abnormal in abnormals.Values)
			abnormal.OnDie();
		EndGroggy();
	}

	public void EndGroggy()
	{
		isGroggy = false;
		groggy = 0.0f;
		// Ending groggy also hides every BreakablePart among the children.
		HideBreakablePart();
	}

	public void ShowBreakablePart()
	{
		foreach (BreakablePart part in GetComponentsInChildren<BreakablePart>())
			part.On();
	}

	public void HideBreakablePart()
	{
		foreach (BreakablePart part in GetComponentsInChildren<BreakablePart>())
			part.Off();
	}
}
