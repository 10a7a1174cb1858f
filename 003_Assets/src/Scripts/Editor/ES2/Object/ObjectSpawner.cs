/*
 * Spawns a single object instance that is not pooled. Init caches the pose, creates the prefab
 * hidden under the spawner and finds the parent Mother. Spawn shows the object at the cached pose.
 * Damage is passed to the Mother as remaining hit points. Ending reports to the Mother and then
 * despawns, which also switches off the spawner's own game object.
 */
using UnityEngine;

public class ObjectSpawner : Spawner
{
	public GameObject prefab;
    protected Mother mother;

	public override void Init()
	{
		SetCachedTransform();	
		Pooling();

        mother = GetComponentInParent<Mother>();

        SetState(State.Idle);
	}
	
	protected virtual void Pooling() // object는 LOD를 적용하지 않는다(동적으로 생성하기 때문). 단, 몬스터처럼 Pooling함수와 Lock 옵션을 설정할 수 있도록 virtual로 선언한다.
	{
		spawned = Object.Instantiate(prefab) as GameObject;
		cachedSpawnedTransform = spawned.transform;
		cachedSpawnedTransform.parent = cachedTransform;
		cachedSpawnedTransform.position = cachedPosition;
		cachedSpawnedTransform.rotation = cachedRotation;
		
		spawned.SetActive(false);
	}
	
	public override GameObject Spawn()
    {
		spawned.SetActive(true);
		
		cachedSpawnedTransform = spawned.transform;
		cachedSpawnedTransform.parent = null;
		cachedSpawnedTransform.position = cachedPosition;
		cachedSpawnedTransform.rotation = cachedRotation;
		
		return spawned;		
	}

    public override void OnDamage(float remain_hp)
    {
        mother.Hit(remain_hp);
    }

    public override void OnSpawnedDie()
    {
        mother.DieSpawner(this);
    }

    public override void OnSpawnedEnd()
    {
        SetState(State.End);
        mother.EndSpawner(this);

        Despawn();
    }

    public override void Despawn()
    {
        base.Despawn();

        gameObject.SetActive(false);
    }
}
