/*
 * Holds a stamina pool that is spent through Resume and refills over time. Refill waits
 * recoverDelay seconds after the last spend and stops for a dead owner. It is also scaled by
 * PlayerAnimation.GetRelax when the owner's animation is a PlayerAnimation.
 */
using UnityEngine;

public class Stamina : MonoBehaviour
{
	public float maxStamina = 100.0f;
	public float stamina = 0.0f;
	public float maxRecoverPerSec = 10.0f;
	public float recoverDelay = 1.0f;

	MoveController owner;
	float lastUseTime = 0.0f;

	public float NormalizedST
	{
		get { return maxStamina > 0 ? stamina / maxStamina : 0.0f; }
	}

	void Awake()
	{
		owner = GetComponent<MoveController>();
	}

	public void Reset()
	{
		stamina = maxStamina;
		lastUseTime = 0.0f;
	}

	public bool IsEnough(float value)
	{
		// The check is strictly greater, so stamina equal to the value counts as not enough and
		// notifies the owner.
		if (stamina > value)
			return true;

		if (owner != null)
			owner.NotEnoughStamina();
		return false;
	}

	// spends the value; false when nothing is left
	public bool Resume(float value)
	{
		if (!IsEnough(0.0f))
			return false;

		// Spending more than is left clamps stamina to zero but still succeeds.
		stamina = Mathf.Max(0.0f, stamina - value);
		lastUseTime = Time.time;
		return true;
	}

	void Update()
	{
		if (stamina >= maxStamina || Time.time - lastUseTime < recoverDelay)
			return;

		float relax = 1.0f;
		if (owner != null)
		{
			if (owner.HP != null && !owner.HP.IsAlive)
				return;

			PlayerAnimation ani = owner.CharacterAnimation as PlayerAnimation;
			if (ani != null)
				relax = ani.GetRelax();
		}

		// For example, 10 per second with relax 1 refills from 0 to 100 in ten seconds once the
		// delay has passed.
		stamina = Mathf.Min(maxStamina, stamina + maxRecoverPerSec * relax * Time.deltaTime);
	}
}
