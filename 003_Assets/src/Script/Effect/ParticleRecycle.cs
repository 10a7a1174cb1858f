using UnityEngine;

// returns a pooled particle to its pool once it has played
public class ParticleRecycle : MonoBehaviour
{
	public float lifeTime = 3.0f;

	void OnEnable()
	{
		CancelInvoke("Recycle");
		Invoke("Recycle", lifeTime);
	}

	void Recycle()
	{
		if (Pools.IsSpawned(gameObject))
			Pools.Despawn(gameObject);
	}
}
