/*
 * Moves the explosion to a position and gives every active pooled fragment an impulse. Blast uses
 * blowForce and every other type uses cutForce. Each fragment is pushed along the force direction
 * plus its horizontal direction away from the centre. The callback is then told at once that the
 * explosion has finished.
 */
using UnityEngine;
using Exploder;

// GameMgr's explosion: pushes the fragments of a dead "Exploder" object and reports the end
public class Explosive : MonoBehaviour
{
	public delegate void OnExplosion(float timeMS, ExploderObject.ExplosionState state);

	public float blowForce = 500.0f;
	public float cutForce = 50.0f;
	public float DeactivateTimeout = 10.0f;

	public void Explode(DestructionType type, Vector3 position, Vector3 force, OnExplosion callback)
	{
		transform.position = position;

		float power = (type == DestructionType.Blast) ? blowForce : cutForce;
		Vector3 dir = force.normalized;

		foreach (Fragment fragment in FragmentPool.Instance.GetActiveFragments())
		{
			Rigidbody body = fragment.rigidbody;
			if (body == null)
				continue;

			Vector3 away = fragment.transform.position - position;
			away.y = 0.0f;
			body.isKinematic = false;
			// A fragment exactly above or at the centre has a zero away vector, so it gets only
			// the force direction.
			body.AddForce((dir + away.normalized) * power, ForceMode.Impulse);
		}

		if (callback != null)
			callback(0.0f, ExploderObject.ExplosionState.ExplosionFinished);
	}
}
