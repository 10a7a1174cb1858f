/*
 * Spawns one pooled monster per spawner, choosing the monster row by the current quest level and
 * loading its prefab from the Monster resource folder. When no prefab results, Init removes the
 * spawner from its parent Mother and destroys it; otherwise the base setup runs and the Mother
 * takes the monster's tribe. Spawn does not create the monster itself: it puts SpawnCoroutine on
 * the shared static queue and starts a scheduler coroutine to run it, so it returns null. Despawn
 * hands the monster back to the pool.
 */
using UnityEngine;

using BMNet;

public class MonsterSpawner : MonsterBaseSpawner
{
	protected GameObject monster_prefab;
    public GameObject spawnEffectPrefab;
	public GameObject despawnEffectPrefab;
	
	public int[] monster_index = new int[5];
	
	public override void Init()
	{
		// QuestLevel counts from one: level 1 reads element 0 and level 5 reads element 4 of the
		// default five-entry array. An entry of 0 skips the lookup and leaves no prefab.
		int index = monster_index[GM.QuestLevel - 1];

        SecureSDataMonster data = null;
        if (index != 0)
        {
            data = SystemDataMgr.Instance.MonsterMgr.Find(index);
            if (data != null)
            {
                monster_prefab = ResourcesMgr.LoadResource("Monster/" + data.resource) as GameObject;
            }
        }

		if(monster_prefab == null)
		{
			mother = GetComponentInParent<Mother>();
			mother.RemoveUnusedSpawner(this);

			Destroy(gameObject);
			return;
		}

		base.Init();
		mother.Tribe = data.Tribe;
	}
	
	public override GameObject Spawn()
    {
        // Once the game is waiting to end or has ended, no more spawns are queued.
        if (GM.CurProcess != GameMgr.GameProcess.WaitEnd && GM.CurProcess != GameMgr.GameProcess.End)
        {
            spawnQueue.Enqueue(this.SpawnCoroutine);
            scheduler.StartCoroutine(DeQueueSpawn());
        }

		return null;
	}

    protected override void SpawnCoroutine()
    {
        if(spawned != null) // 이미 스폰되어 있을경우
            return;

        if (curState == State.None) // 상태가 None 일경우 파괴된 Spawner로 스폰하지 않는다.
            return;
		
		spawned = Pools.SpawnMonster(monster_prefab, cachedPosition, cachedRotation);
		
		if(spawned != null)
		{
			cachedSpawnedTransform = spawned.transform;
			controller = spawned.GetComponent<MonsterController>();

			if(controller != null)
			{
				controller.MonsterIndex = monster_index[GM.QuestLevel - 1];
				controller.OnSpawned();
				
				if(spawnEffectPrefab != null)
				{
					controller.CreateParticle(spawnEffectPrefab.transform, "Center", false);
				}				
			}

            base.SpawnCoroutine();
		}
	}

	public override void Despawn()
	{
		if(spawned != null)
		{
			Pools.Despawn(spawned);
		}
		
		spawned = null;
		cachedSpawnedTransform = null;
	}
	
	protected override void Pooling()
	{
		if(monster_prefab == null)
		{
			return;
		}
		
		Transform monsterTransform = Pools.AddToMonsterPool(monster_prefab, cachedPosition, cachedRotation);
	
		if(monsterTransform != null)
        {
            MonsterController monsterController = monsterTransform.GetComponent<MonsterController>();
            if (monsterController != null)
            {
                monsterController.LoadAdditionalData();

                if (spawnEffectPrefab != null)
                {
                    Pools.AddToParticlePool(monsterController.GUID, spawnEffectPrefab);
                }
            }
		}
	}
	
	public override void ImportMapInfo<T>(T data)
	{
		SpawnMonsterData info = data as SpawnMonsterData;
		
		drop_items = info.drop_items;
	}
}
