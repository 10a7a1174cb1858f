/*
 * Keeps static object pools for particle effects and monsters, built on PathologicalGames
 * SpawnPool. Initialize must run first: it creates a root GameObject for particles, which holds
 * one SpawnPool per guid in a dictionary, and a single SpawnPool for monsters. AddToParticlePool
 * and AddToMonsterPool preload an instance through AddToPool and then despawn it at once, so later
 * spawns reuse it. SpawnParticle, SpawnMonster, Despawn and IsSpawned choose their pool by the
 * GameObject's tag, "Particle" or "Monster". Despawn destroys the object when no pool takes it
 * back.
 */
using UnityEngine;
using System.Collections.Generic; // Dictionary
using PathologicalGames;

public class Pools
{
	/// <summary>
	/// Cap given to every new PrefabPool, and the count below which AddToPool makes a fresh
	/// instance instead of reusing one.
	/// </summary>
	private static int limitAmount = 5;

	private static GameObject particlePool = null;
	private static SpawnPool monsterPool = null;

	private static Dictionary<string, SpawnPool> particlePools = new Dictionary<string, SpawnPool>();
	/// <summary>
	/// Stays false until Initialize sets it, and is read only inside Initialize.
	/// </summary>
	private static bool useParticlePool = false;

	static public void Initialize()
	{
		useParticlePool = true;

		if (useParticlePool &&
			null == particlePool)
		{
			particlePool = new GameObject("ParticlePool");

			// The dictionary is reset only when a new root is created, so guid entries from an
			// earlier root are not reused.
			particlePools.Clear();
		}

		if (null == monsterPool)
		{
			GameObject obj = new GameObject("MonsterPool");
			monsterPool = obj.AddComponent<SpawnPool>();
			monsterPool.logMessages = false;
		}
	}

	/// <summary>
	/// Returns an instance for the prefab. On the first call it registers a PrefabPool with the cap
	/// and spawns through the pool. After that, SpawnNew adds a fresh instance while the pool's
	/// count is under limitAmount; with 5, repeated preloads grow the pool to five instances before
	/// Spawn starts reusing them.
	/// </summary>
	static Transform AddToPool(SpawnPool pool, GameObject prefab, Vector3 pos, Quaternion rot)
	{
		Transform instance;

		PrefabPool prefab_pool = pool.GetPrefabPool(prefab);
		if (null == prefab_pool)
		{
			prefab_pool = new PrefabPool(prefab.transform);
			prefab_pool.limitAmount = limitAmount;
			pool.CreatePrefabPool(prefab_pool, pos);

			instance = pool.Spawn(prefab, pos, rot);
		}
		else
		{
			if (prefab_pool.totalCount < limitAmount)
			{
				instance = prefab_pool.SpawnNew(pos, rot);
			}
			else
			{
				instance = pool.Spawn(prefab, pos, rot);
			}
		}

		return instance;
	}

	/// <summary>
	/// add to particle pool
	/// </summary>
	static public void AddToParticlePool(string guid, GameObject particle_prefab)
	{
		// An empty guid or a missing Initialize call makes this a no-op.
		if (guid == string.Empty)
			return;
		if (null == particlePool)
			return;

		// The tag is set on the prefab itself, so its copies are routed through the "Particle"
		// branches of SpawnParticle, Despawn and IsSpawned.
		particle_prefab.tag = "Particle";

		Transform instance = null;
			
		SpawnPool particle_pool = null;
		if (particlePools.ContainsKey(guid))
		{
			particle_pool = particlePools[guid];
			// If the guid maps to a null pool, instance stays null and nothing is preloaded.
			if(null != particle_pool)
			{
				instance = AddToPool(particle_pool, particle_prefab, Vector3.zero, Quaternion.identity);
			}
		}
		else
		{
			// Each new guid gets its own child object and SpawnPool under the particle root.
			var obj = new GameObject(guid.ToString());
			if (null != obj)
			{
				obj.transform.parent = particlePool.transform;

				particle_pool = obj.AddComponent<SpawnPool>();
				if(null != particle_pool)
				{
					particle_pool.logMessages = false;

					particlePools.Add(guid, particle_pool);

					instance = AddToPool(particle_pool, particle_prefab, Vector3.zero, Quaternion.identity);
				}
			}
		}

		if (null != instance)
		{
			// ParticleRecycle is added only once per instance, because pooled instances come back
			// with it already attached.
			if (null == instance.gameObject.GetComponent<ParticleRecycle>())
			{
				instance.gameObject.AddComponent<ParticleRecycle>();
			}

			// Despawning right away leaves the preloaded copy inactive and ready for
			// SpawnParticle.
			particle_pool.Despawn(instance);
		}
	}

	/// <summary>
	/// Returns the preloaded, already despawned instance, or null before Initialize.
	/// </summary>
	static public Transform AddToMonsterPool(GameObject monster_prefab, Vector3 pos, Quaternion rot)
	{
		if (null == monsterPool)
			return null; 

		Transform instance = AddToPool(monsterPool, monster_prefab, pos, rot);
		if (null != instance)
		{
			monsterPool.Despawn(instance);
			return instance;
		}

		return null;
	}

	/// <summary>
	/// 파티클 스폰해주는 함수
	/// </summary>
	/// <returns>The particle.</returns>
	/// <param name="prefab">Prefab.</param>
	/// <param name="pos">Position.</param>
	/// <param name="rot">Rot.</param>
	static public GameObject SpawnParticle(string guid, GameObject prefab, Vector3 pos, Quaternion rot)
	{
		// spawned gameobject
		Transform spawned_instance = null;

		// Only prefabs tagged "Particle" are spawned; any other tag returns null.
		switch (prefab.tag)
		{
			case "Particle":

				// Without Initialize the effect is a plain Instantiate that no pool tracks;
				// Despawn then destroys it, because particlePool is still null.
				if (null == particlePool)
				{
					// Create prefab instance
					GameObject instance = GameObject.Instantiate(prefab, pos, rot) as GameObject;
					spawned_instance = instance.transform;
					spawned_instance.parent = null;
				}
				else 
				{
					// The guid must have been registered by AddToParticlePool first, otherwise the
					// result is null.
					if(particlePools.ContainsKey(guid))
					{
						SpawnPool particle_pool = particlePools[guid];
						if(null != particle_pool)
						{
							// spawn particle system
							spawned_instance = particle_pool.Spawn(prefab.transform, pos, rot);
							if (null == spawned_instance.gameObject.GetComponent<ParticleRecycle>())
							{
								spawned_instance.gameObject.AddComponent<ParticleRecycle>();
							}

							// Detached from the pool's transform so the effect lives at the scene
							// root while active.
							spawned_instance.parent = null;
						}
					}
				}

				break;

			default:
				return null;
		}

		if (null == spawned_instance)
			return null;

		return spawned_instance.gameObject;
	}

	static public GameObject SpawnMonster(GameObject prefab, Vector3 pos, Quaternion rot)
	{
		// spawned gameobject
		Transform spawned_instance = null;

		// Requires Initialize, because monsterPool is used without a null check; only prefabs
		// tagged "Monster" are spawned.
		switch (prefab.tag)
		{
			case "Monster" :
			{
				spawned_instance = monsterPool.Spawn(prefab.transform, pos, rot);
				spawned_instance.parent = null;
			}
			break;

			default:
				return null;
		}

		return spawned_instance.gameObject;
	}

	/// <summary>
	/// remove
	/// </summary>
	/// <param name="instance">Instance.</param>
	static public void Despawn(GameObject instance)
	{
		switch (instance.tag)
		{
			case "Particle":
			{
				if (null == particlePool)
				{
					GameObject.Destroy(instance);
					return;
				}
				else
				{
					// Searches each guid pool in turn for the owner and returns the instance under
					// that pool's transform.
					foreach (var particle_pool in particlePools.Values)
					{
						if (particle_pool.IsSpawned(instance.transform))
						{
							particle_pool.Despawn(instance.transform, particle_pool.transform);
							return;
						}
					}
				}
			}
			break;

			case "Monster":
			{
				if (null != monsterPool)
				{
					monsterPool.Despawn(instance.transform, monsterPool.transform);
					return;
				}
			}
			break;

			default:
				break;
		}

		// Reached for other tags, for a particle that no pool owns, and for a monster before
		// Initialize.
		GameObject.Destroy(instance);
	}

	static public bool IsSpawned(GameObject instance)
	{
		// Untagged objects and particles before Initialize report false; the monster branch needs
		// Initialize to have run.
		switch (instance.tag)
		{
			case "Particle":
			{
				if (null == particlePool)
				{
					return false;
				}
				else
				{
					foreach (var particle_pool in particlePools.Values)
					{
						if (particle_pool.IsSpawned(instance.transform))
						{
							return true;
						}
					}
				}
			}
			break;

			case "Monster":
			{
				if (monsterPool.IsSpawned(instance.transform))
				{
					return true;
				}
			}
			break;
		}

		return false;
	}
}
