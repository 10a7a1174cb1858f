/*
 * Gives this spawned breakable 1000 maximum health and passes its death and end events on to its
 * spawner.
 */
using UnityEngine;

public class PickerSpawnedController : BreakableController
{
	protected override void Reset()
	{
		base.Reset();

		if (hp != null)
		{
			hp.maxHealth = 1000;
			hp.Reset();
		}
	}

	public override void OnDie(Affect_Damage affect)
	{
		base.OnDie(affect);
		spawner.OnDie();
	}

	protected override void OnEnd()
	{
		base.OnEnd();
		spawner.OnEnd();
	}
}
