/*
 * Shows a treasure box holding imported drops. When picked, it plays the box animation, ends the
 * parent Picker, spawns one DropItem holding the list and records the opened box. A spawner with
 * no drops removes its Picker at Init.
 */
using UnityEngine;
using BMNet;

public class ItemSpawner : ItemBaseSpawner
{
    public GameObject box;
    private Animation anim;

    public override void Init()
    {
        base.Init();
        // Requires ImportMapInfo to have filled drop_items before Init, since the base Init loads
        // drop_prefab only for a non-empty list.
        if (drop_items != null && drop_items.Count > 0 && drop_prefab != null)
        {
            Spawn();
        }
        else
        {
            Picker parent = GetComponentInParent<Picker>();
            Destroy(parent.gameObject);
        }
    }

    public override GameObject Spawn()
    {
        spawned = Instantiate(box) as GameObject;
        anim = spawned.GetComponent<Animation>();
        return base.Spawn();
    }

    public void OnPicked()
    {
        // State End guards against repeated picks.
        if (curState != State.End)
        {
            SetState(State.End);
            anim.Play();
            OnDie();
        }
    }

    public override void OnDie()
    {
        Picker parent = GetComponentInParent<Picker>();
        parent.End();

        DropItem();
        GM.Recorder.OnOpenTresureBox();
    }

    public override void DropItem()
    {
        if (drop_items == null || drop_items.Count == 0) return;

        AudioController.Play("Item_Box_Open_01");

        GameObject o = Instantiate(drop_prefab, cachedPosition, Quaternion.identity) as GameObject;
        DropItem i = o.GetComponent<DropItem>();
        i.Init(drop_items);

        base.DropItem();
    }

    public override void ImportMapInfo<T>(T data)
    {
        SpawnItemBoxData import_data = data as SpawnItemBoxData;
        drop_items = import_data.drop_items;
    }
}
