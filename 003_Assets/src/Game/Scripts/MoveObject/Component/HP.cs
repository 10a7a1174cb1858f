/*
 * Keeps an object's health, a one-time extra life, a timed invincibility window and the visual
 * feedback for hits. OnDamage subtracts physical damage and falls back to the extra life. It then
 * either goes through OnDie, which notifies the owner, or plays hit effects when the object is not
 * invincible. SetBlinkMaterial caches each enabled renderer's original _Intensity and _Color,
 * PlayDamageEffect starts the blink timer, and Update fades the renderers back to the cached
 * values. The owner is set in Awake or SetParticlePrefabs and is needed by every particle call and
 * by OnDie.
 */
using UnityEngine;
using System.Collections.Generic;

public class HP : MonoBehaviour
{
	public float maxHealth = 1000.0f;
	public float health = 0.0f;

	bool invincible = false;

	public Transform smallDamagePrefab;
	public Transform bigDamagePrefab;
	public Transform fireDamagePrefab;
	public Transform windDamagePrefab;
	public Transform electronicDamagePrefab;
	public Transform darknessDamagePrefab;
	public Transform extraLifePrefab;
	MoveController owner;

	public float blinkTime = 0.2f;
	public float blinkIntensity = 10.0f;
	public Color blinkColor = Color.yellow;
	Dictionary<Renderer, SaveMaterial> blinkMaterials = null;
	float curBlinkTime = 0.0f;

	float extraLife = 0;

	class SaveMaterial
	{
		public float intensity;
		public Color color;
	}

#region Functions
	public bool IsInvincible
	{
		get { return invincible; }
	}

	public bool IsAlive
	{
		// Health of exactly 0 counts as dead. With the field default of 0, the object is dead
		// until Reset sets health to maxHealth.
		get { if (health > 0) return true; return false; }
	}

	public float NormalizedHP
	{
		// For example, 250 of 1000 gives 0.25.
		get { return health / maxHealth; }
	}

	void Awake()
	{
		owner = GetComponent<MoveController>();
	}

	// dummy파티클 오브젝트에 대한 풀링을 준비
	public void SetParticlePrefabs()
	{
		owner = GetComponent<MoveController>();

		if (smallDamagePrefab != null)
			Pools.AddToParticlePool(owner.GUID, smallDamagePrefab.gameObject);
		if (bigDamagePrefab != null)
			Pools.AddToParticlePool(owner.GUID, bigDamagePrefab.gameObject);
		if (fireDamagePrefab != null)
			Pools.AddToParticlePool(owner.GUID, fireDamagePrefab.gameObject);
		if (windDamagePrefab != null)
			Pools.AddToParticlePool(owner.GUID, windDamagePrefab.gameObject);
		if (electronicDamagePrefab != null)
			Pools.AddToParticlePool(owner.GUID, electronicDamagePrefab.gameObject);
		if (darknessDamagePrefab != null)
			Pools.AddToParticlePool(owner.GUID, darknessDamagePrefab.gameObject);
		if (extraLifePrefab != null)
			Pools.AddToParticlePool(owner.GUID, extraLifePrefab.gameObject);
	}

	public void Reset()
	{
		health = maxHealth;

		UnInvincible();
	}

	void Update()
	{
		UpdateBlink();
	}

	void UpdateBlink()
	{
		// Until SetBlinkMaterial has run, hits still set the timer but nothing changes on screen.
		if (blinkMaterials == null)
			return;

		if (curBlinkTime > 0.0f)
		{
			float intensity = 1.0f;
			Color color = Color.white;
			curBlinkTime -= Time.deltaTime;
			if (curBlinkTime > 0.0f)
			{
				foreach (var item in blinkMaterials)
				{
					// Each renderer fades from the blink values toward its saved values. With
					// blinkTime 0.2 and 0.05 left, t is 0.75, so a saved intensity of 1 gives 10 +
					// (1 - 10) * 0.75 = 3.25.
					intensity = Mathf.Lerp(blinkIntensity, item.Value.intensity, 1.0f - curBlinkTime / blinkTime);
					color = Color.Lerp(blinkColor, item.Value.color, 1.0f - curBlinkTime / blinkTime);

					SetBlink(item.Key, intensity, color);
				}
			}
			else
			{
				// Once the timer passes zero, the exact saved values are written back and the
				// timer is cleared.
				foreach (var item in blinkMaterials)
				{
					SetBlink(item.Key, item.Value.intensity, item.Value.color);
				}

				curBlinkTime = 0.0f;
			}
		}
	}

	void SetBlink(Renderer r, float intensity, Color color)
	{
		// Disabled renderers and materials without the property are left untouched.
		if (r.enabled && r.material != null)
		{
			if (r.material.HasProperty("_Intensity"))
				r.material.SetFloat("_Intensity", intensity);
			if (r.material.HasProperty("_Color"))
				r.material.SetColor("_Color", color);
		}
	}

	public void SetBlinkMaterial()
	{
		// A blinkTime of zero or less turns blinking off, and blinkMaterials stays null.
		if (blinkTime <= 0.0f)
			return;

		// Only the first call scans renderers. Later calls restore the cached values, so renderers
		// that were disabled or absent at the first call never blink.
		if (blinkMaterials == null)
		{
			blinkMaterials = new Dictionary<Renderer, SaveMaterial>();

			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach (var r in renderers)
			{
				if (r.enabled == false)
					continue;

				SaveMaterial save = new SaveMaterial();

				if (r.material.HasProperty("_Intensity"))
					save.intensity = r.material.GetFloat("_Intensity");

				if (r.material.HasProperty("_Color"))
					save.color = r.material.GetColor("_Color");

				blinkMaterials.Add(r, save);
			}
		}
		else
		{
			foreach (var item in blinkMaterials)
			{
				SetBlink(item.Key, item.Value.intensity, item.Value.color);
			}
		}

		curBlinkTime = 0.0f;
	}

	public void OnDamage(Affect_Damage affect, bool is_suspend = false)
	{
		if (IsAlive == false)
			return;

		float damage = affect.GetPhysicalDamage();

		// 경직시키는 공격만으로는 상처 입지 않는다
		if (is_suspend)
			damage = 0.0f;

		health -= damage;

		// The extra life replaces health; it is not added to it. With health 100, damage 150 and
		// an extra life of 300, health becomes 300. Setting the extra life to -1 uses it up and
		// keeps SetExtraLife from re-arming it.
		if (health <= 0.0f && extraLife > 0.0f)
		{
			health = extraLife;
			extraLife = -1;

			if (extraLifePrefab != null)
				owner.CreateParticle(extraLifePrefab, "Center", true);
		} 
		
		// The death effect plays even while invincible. Invincibility here only suppresses effects
		// on hits the object survives; the damage is still subtracted.
		if (health <= 0.0f)
		{
			PlayDamageEffect(affect);

			health = 0.0f;

			OnDie(affect);
		}
		else if (invincible == false)
		{
			PlayDamageEffect(affect);
		}
	}

	void PlayDamageEffect(Affect_Damage affect)
	{
		curBlinkTime = blinkTime;

		// A guarded hit spawns no particles, but the blink timer is still set.
		if (affect.GetGuardLevel() <= 0)
		{
			Transform damage = smallDamagePrefab;

			// 큰 데미지
			float damage_rate = affect.GetPhysicalDamage() / maxHealth;
			// With maxHealth 1000, damage of 60 (rate 0.06) picks the big prefab, while damage of
			// exactly 50 (rate 0.05) keeps the small one.
			if (damage_rate > 0.05f)
				damage = bigDamagePrefab;

			if (damage != null)
				owner.CreateParticle(damage, "Center", false);

			// 속성 데미지
			if (affect.GetActionType() != ActionType.None)
			{
				Transform attr = null;
				// The element particle comes from the attacker's element; elements without a case
				// spawn nothing.
				switch (affect.Creator.ElementType)
				{
					case ElementType.Fire:			attr = fireDamagePrefab;			break;
					case ElementType.Wind:			attr = windDamagePrefab;			break;
					case ElementType.Electronic:	attr = electronicDamagePrefab;		break;
					case ElementType.Darkness:		attr = darknessDamagePrefab;			break;
				}

				if (attr != null)
					owner.CreateParticle(attr, "Center", true);
			}
		}
	}

	void OnDie(Affect_Damage affect)
	{
		health = 0.0f;
		// Pending invincibility is cancelled before the owner is told of the death.
		UnInvincible();
		owner.OnDie(affect);
	}

	public void KillMySelf(bool explode = false)
	{
		if (IsAlive == false)
			return;

		// Without explode, OnDie and owner.OnDie receive a null affect.
		Affect_Damage affect = null;
		if (explode)
		{
			// 폭발 데미지
			SecureSDataAffect data = new SecureSDataAffect();
			if (data != null)
			{
				data.Type = AffectType.Damage;
				data.DestructionType = DestructionType.Blast;

				data.AttackRate = 10000;
				data.ElementRate = 10000;
				data.AbnormalRate = 10000;
				data.DefenseRate = 10000;
				data.NormalAttackLevel = 1;
				data.GuardAttackLevel = 1;
				data.Defensible = 0;
				data.NumDot = 1;
				data.EffectName = string.Empty;
				data.EffectDummyName = string.Empty;

				// This blast affect is not applied to health. It is only passed on as the cause of
				// death, with the owner as both creator and target.
				affect = new Affect_Damage();
				affect.Init(owner, owner, ActionType.Enclose, data);
			}
		}

		OnDie(affect);
	}

	#region Invincible

	// 피격 후 무적 상태 지속
	public void Invincible(float delay)
	{
		if (IsAlive == false)
			return;

		// A call while a timer is pending does not extend it; the first delay stands.
		if (IsInvoking("UnInvincible") == false)
		{
			invincible = true;
			Invoke("UnInvincible", delay);
		}
	}

	public void UnInvincible()
	{
		CancelInvoke("UnInvincible");
		invincible = false;
	}

	#endregion

	#region Health

	public void AddHP(float add)
	{
		if (IsAlive == false)
			return;

		health += add;
		// Health stays within 0 to maxHealth. For example, 900 plus 300 with a maximum of 1000
		// gives 1000.
		health = Mathf.Clamp(health, 0.0f, maxHealth);
	}

	public void SetExtraLife(float extra)
	{
		// The extra life is only set while it is still 0, so it cannot be set again once used
		// (-1).
		if (extraLife == 0.0f)
			extraLife = extra;
	}

#endregion

#endregion
}
