/*
 * Abstract base for spawners. It caches its own pose, finds the game manager lazily, holds a state
 * value and empty event hooks, and on Awake removes its own renderer and mesh filter so the
 * spawner draws nothing. Despawn puts the spawned object back under the spawner at its local
 * origin and switches it off. The deferred-spawn queue and coroutine scheduler are static, so all
 * spawner instances share them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Spawner : MonoBehaviour
{
    public enum State
    {
        None = 0,
        Idle,
        Wait,
        Encounter,
        Patrol,
        Attack,
        End
    }

    /// <summary>
    /// curState starts at None (0), which MonsterSpawner treats as a destroyed spawner and will not
    /// spawn from.
    /// </summary>
    protected State curState;
    protected GameObject spawned;
    GameMgr gm;
    public int UID = -1;
    protected Vector3 cachedPosition = Vector3.zero;
    protected Quaternion cachedRotation = Quaternion.identity;
    protected Vector3 cachedScale = Vector3.zero;
    protected Transform cachedTransform;
    protected Transform cachedSpawnedTransform;

    protected GameMgr GM
    {
        get
        {
            if (gm == null)
                gm = Util.GetGameManager();

            return gm;
        }
    }

    protected void SetCachedTransform()
    {
        cachedTransform = base.transform;
        cachedPosition = cachedTransform.position;
        cachedRotation = cachedTransform.rotation;
        cachedScale = cachedTransform.localScale;
    }

    protected virtual void Awake()
    {
        if (renderer != null)
        {
            Destroy(renderer);
        }

        MeshFilter mesh_filter = GetComponent<MeshFilter>();
        if (mesh_filter != null)
        {
            Destroy(mesh_filter);
        }
    }

    public abstract GameObject Spawn();

    public virtual void Init()
    {
        SetCachedTransform();
    }

    public virtual void Despawn()
    {
        Transform tr;
        tr = spawned.transform;
        tr.parent = transform;
        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;

        spawned.SetActive(false);		
    }

    // Monster Dead Event
    public virtual void OnDie()
    {
    }

    // Event without Monster Dead Event
    public virtual void OnEnd()
    {
    }

    // Monster Dead first, Event second.
    public virtual void OnSpawnedDie()
    {
    }

    // Event without Monster Dead
    public virtual void OnSpawnedEnd()
    {
    }

    public virtual void OnStartCombat()
    {
    }

    public virtual void OnDamage(float remain_hp)
    {
    }

    public virtual void OnSuicide()
    {
    }

    public virtual void DropBodyParts(BMNet.BodyParts parts, Vector3 pos)
    {
    }    

    protected virtual void Update()
    { 
    }

    static protected CoroutineScheduler scheduler = new CoroutineScheduler();


    protected delegate void SpawnDelegate();
    static protected Queue<SpawnDelegate> spawnQueue = new Queue<SpawnDelegate>();

    /// <summary>
    /// Each coroutine runs at most one queued spawn, oldest first, and then yields once; an empty
    /// queue ends it at once. MonsterSpawner and UnlimitedMonsterSpawner add one delegate and start
    /// one coroutine per request, so each request gets one spawn.
    /// </summary>
    protected static IEnumerator DeQueueSpawn()
    {
        if (spawnQueue.Count > 0)
        {
            SpawnDelegate spawn = spawnQueue.Dequeue();

            spawn();

           yield return 0;
        }
    }
    protected virtual void SpawnCoroutine() {}

    public void SetState(State state)
    {
        if (curState == state)
            return;

        curState = state;
    }

    public void ResetState()
    {
        SetState(State.None);
    }

    public virtual void ImportMapInfo<T>(T data)
    {
    }
}
