/*
 * Runs one action: after Init, for its hold time it hits hostile MoveControllers it overlaps and
 * applies the affect named in the action data. Each frame Update sweeps a sphere around the
 * collider's bounds on the creator's hostile layers, and OnTriggerEnter catches contacts as well.
 * Both paths go through TryHit and Hit, which limit each victim to NumDot hits spaced
 * HoldTime/NumDot apart. End starts the next action if one is named, and Destroy unregisters from
 * the creator and destroys the object once.
 */
using UnityEngine;
using System.Collections.Generic;

// an action made by MoveController.CreateAction from a dummy: for its hold time it hits what it touches with its affect
public class ActionBase : MonoBehaviour
{
	protected MoveController creator;
	protected MoveController target;
	protected SecureSDataAction actionData;
	protected float remainTime;
	protected bool timeless;
	protected int maxHits = 1;
	protected float hitInterval;

	Dictionary<MoveController, int> hitCounts = new Dictionary<MoveController, int>();
	Dictionary<MoveController, float> lastHits = new Dictionary<MoveController, float>();
	bool registered;
	bool destroyed;

	public virtual void Init(MoveController creator, MoveController target, SecureSDataAction action_data)
	{
		this.creator = creator;
		this.target = target;
		actionData = action_data;

		remainTime = (float)action_data.HoldTime;
		// A hold time of zero or less never times out, so the action lasts until End or Destroy.
		timeless = remainTime <= 0.0f;
		maxHits = Mathf.Max(1, (int)action_data.NumDot);
		// For example, a hold of 2 with NumDot 4 allows up to 4 hits per victim at least 0.5
		// apart. With one hit, or when timeless, there is no spacing.
		hitInterval = (maxHits > 1 && !timeless) ? remainTime / maxHits : 0.0f;

		if (collider != null)
		{
			collider.isTrigger = true;
			collider.enabled = true;
		}

		// Only parented actions are registered with the creator, and Destroy removes only
		// registered ones.
		if (transform.parent != null && creator != null)
		{
			creator.AddAniAction(action_data.Name, this);
			registered = true;
		}

		// A self-targeted action hits the creator once at the start, and Detects keeps it from
		// hitting anything else.
		if (action_data.Target == Target.ToMe && creator != null)
			Hit(creator);
	}

	protected virtual bool Detects
	{
		get { return actionData != null && actionData.Target != Target.ToMe; }
	}

	void Update()
	{
		if (destroyed || actionData == null)
			return;

		// A lost creator ends the action without chaining to a next action.
		if (creator == null)
		{
			Destroy();
			return;
		}

		if (Detects)
		{
			int layers = creator.GetHostileLayers();
			if (layers != 0)
			{
				// The sphere reaches the corners of the collider's bounding box; without a
				// collider, a radius of 0.5 around the transform is used.
				float radius = collider != null ? collider.bounds.extents.magnitude : 0.5f;
				Vector3 center = collider != null ? collider.bounds.center : transform.position;
				foreach (Collider other in Physics.OverlapSphere(center, radius, layers))
					TryHit(other);
			}
		}

		if (!timeless)
		{
			remainTime -= Time.deltaTime;
			if (remainTime <= 0.0f)
				End();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!destroyed && Detects)
			TryHit(other);
	}

	protected void TryHit(Collider other)
	{
		MoveController victim = other.GetComponentInParent<MoveController>();
		if (victim == null || victim == creator)
			return;
		// Victims on layers outside the creator's hostile mask are skipped.
		if ((creator.GetHostileLayers() & (1 << victim.gameObject.layer)) == 0)
			return;
		if (!victim.IsTargetable())
			return;

		Hit(victim);
	}

	protected bool Hit(MoveController victim)
	{
		if (destroyed || victim == null || victim.HP == null || !victim.HP.IsAlive)
			return false;

		int count = 0;
		hitCounts.TryGetValue(victim, out count);
		// Per-victim counts last for the action's whole life, so a victim that leaves and
		// re-enters still gets at most maxHits.
		if (count >= maxHits)
			return false;

		float last = 0.0f;
		// The first hit on a victim is not spaced.
		if (count > 0 && lastHits.TryGetValue(victim, out last) && Time.time - last < hitInterval)
			return false;

		hitCounts[victim] = count + 1;
		lastHits[victim] = Time.time;

		Affect affect = CreateAffect(victim);
		if (affect != null)
			victim.AddAffect(affect);

		GameObject effect_prefab = actionData.GetEffectPrefab();
		if (effect_prefab != null)
		{
			GameObject effect = Pools.SpawnParticle(creator.GUID, effect_prefab, victim.GetCenter(), transform.rotation);
			if (effect != null)
				effect.SetActive(true);
		}

		OnHit(victim);
		return true;
	}

	protected virtual void OnHit(MoveController victim)
	{
	}

	protected Affect CreateAffect(MoveController victim)
	{
		if (string.IsNullOrEmpty(actionData.AffectName))
			return null;

		SecureSDataAffect data = creator.GetAffect(actionData.AffectName);
		if (data == null)
			return null;

		Affect affect = null;
		// Affect types outside this list, None included, produce no affect, but the hit still
		// counts.
		switch (data.Type)
		{
			case AffectType.Damage: affect = new Affect_Damage(); break;
			case AffectType.Explosion: affect = new Affect_Explosion(); break;
			case AffectType.Groggy: affect = new Affect_Groggy(); break;
			case AffectType.Stun: affect = new Affect_Stun(); break;
			case AffectType.Weak: affect = new Affect_Weak(); break;
			case AffectType.Poison: affect = new Affect_Poison(); break;
			case AffectType.PowerUp: affect = new Affect_PowerUp(); break;
			case AffectType.DefenseUp: affect = new Affect_DefenseUp(); break;
			case AffectType.Invincible: affect = new Affect_Invincible(); break;
			default: return null;
		}

		affect.Init(creator, victim, actionData.Type, data);
		return affect;
	}

	public virtual void End()
	{
		if (destroyed)
			return;

		if (creator != null && !string.IsNullOrEmpty(actionData.NextAction))
			creator.PlayAction(actionData.NextAction);

		Destroy();
	}

	public void Destroy()
	{
		if (destroyed)
			return;
		// The flag is set before unregistering and destroying, so re-entrant End or Destroy calls
		// do nothing.
		destroyed = true;

		if (registered && creator != null)
			creator.RemoveAniAction(actionData.Name);

		GameObject.Destroy(gameObject);
	}
}
