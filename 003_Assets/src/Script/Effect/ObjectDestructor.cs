using UnityEngine;

// an effect that outlives its holder: once detached it ends by itself
public class ObjectDestructor : MonoBehaviour
{
	public float delay = 2.0f;

	void Update()
	{
		if (transform.parent == null && !IsInvoking("End"))
			Invoke("End", delay);
	}

	void End()
	{
		Pools.Despawn(gameObject);
	}
}
