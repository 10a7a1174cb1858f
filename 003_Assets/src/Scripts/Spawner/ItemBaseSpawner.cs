/*
 * Base for spawners that hold a list of drops. Init loads the drop prefab only when drop_items is
 * non-empty, and the state methods show or hide the spawned object. DropItem empties the list, so
 * drop paths that check the list run at most once.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public abstract class ItemBaseSpawner : Spawner
{
    ///드랍한 아이템이 들어 있다. 
    protected List<ItemData> drop_items = new List<ItemData>();
    protected GameObject drop_prefab;

    public override void Init()
    {
        base.Init();
        if (drop_items != null && drop_items.Count > 0)
        {
            drop_prefab = ResourcesMgr.LoadResource("Entity/DropItem") as GameObject;
        }
        SetState(State.None);
    }

    public override GameObject Spawn()
    {
        // Needs spawned set beforehand; it is detached and placed at the cached world position.
        spawned.SetActive(true);

        cachedSpawnedTransform = spawned.transform;
        cachedSpawnedTransform.parent = null;
        cachedSpawnedTransform.position = cachedPosition;
        cachedSpawnedTransform.rotation = cachedRotation;
        return spawned;
    }

    public virtual void OnHide()
    {
        if (curState == State.End) return;

        SetState(State.None);
        Despawn();
    }
    public virtual void OnIdle()
    {
        if (curState == State.None)
        {
            SetState(State.Idle);
            Spawn();
        }
    }
    public override void OnSpawnedDie()
    {
        // Dropping waits half a second after the death.
        Invoke("DropItem", 0.5f);
    }
    public override void OnSpawnedEnd()
    {
        Despawn();
    }

    public virtual void DropItem()
    {
        if (drop_items != null && drop_items.Count > 0) { drop_items.Clear(); drop_items = null; }
    }
}
