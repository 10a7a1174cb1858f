/*
 * Spawns the quest-level monster from the pool on request, and only while the game process is
 * Play. Each request queues SpawnCoroutine on the shared queue. That takes a pooled instance, sets
 * its monster index and calls OnSpawned, then lets the base class set up patrol and combat.
 * Despawn does nothing here.
 */
using UnityEngine;
using BMNet;

public class UnlimitedMonsterSpawner : UnlimitedMonsterBaseSpanwner
{
	protected GameObject monster_prefab;
	public int[] monster_index = new int[5];
	
	public override void Init()
	{
		int index = monster_index[GM.QuestLevel - 1];
		
		if(index != 0)
		{
			SecureSDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(index);
			if(data != null)
			{
				monster_prefab = ResourcesMgr.LoadResource("Monster/" + data.resource) as GameObject;
			}
		}

		// Unlike MonsterSpawner, a missing prefab destroys this spawner without removing it from a
		// Mother.
		if(monster_prefab == null)
		{
			Destroy(gameObject);
			return;
		}

		base.Init();
	}
	 
	
	public override GameObject Spawn()
	{
		if(GM.CurProcess == GameMgr.GameProcess.Play)
		{
			spawnQueue.Enqueue(this.SpawnCoroutine);
            scheduler.StartCoroutine(DeQueueSpawn());

			return spawned;
		}
		
		return null;
	}

	protected override void SpawnCoroutine()
	{
		spawned = Pools.SpawnMonster(monster_prefab, cachedPosition, cachedRotation);

		if(spawned != null)
		{
			cachedSpawnedTransform = spawned.transform;
			controller = spawned.GetComponent<MonsterController>();
			
			if(controller != null)
			{
				controller.MonsterIndex = monster_index[GM.QuestLevel - 1];
				controller.OnSpawned();
			}

            base.SpawnCoroutine();
		}
	}

	public override void Despawn()
	{
		
	}
	
	protected override void Pooling()
	{
		if(monster_prefab == null)
		{
			return;
		}
		
		Pools.AddToMonsterPool(monster_prefab, cachedPosition, cachedRotation); 
	}
	
	public override void ImportMapInfo<T>(T data)
	{
		SpawnMonsterData info = data as SpawnMonsterData;
		
		drop_items = info.drop_items;
	}
}
