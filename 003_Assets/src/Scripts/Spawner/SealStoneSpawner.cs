/*
 * Object spawner for a seal stone. Init gives the parent Mother the tribe of the monster row
 * chosen by quest level. Each Spawn hands the stone's controller this spawner and that monster
 * index, then calls OnSpawned.
 */
using UnityEngine;

public class SealStoneSpawner : ObjectSpawner
{
    public int[] sealstone_index = new int[5];

    public override void Init()
    {
        // This must run first, because base Init finds the Mother that receives the tribe below.
        base.Init();

        int index = sealstone_index[GM.QuestLevel - 1];

        SecureSDataMonster data = null;
        if (index != 0)
        {
            data = SystemDataMgr.Instance.MonsterMgr.Find(index);
            if (data != null)
            {
                mother.Tribe = data.Tribe;
            }
        }
    }

    public void OnSpawn()
    {
        Spawn();
    }

    public void OnDespawn()
    {
        Despawn();
    }

    public override GameObject Spawn()
    {
        base.Spawn();

        SealStoneController sealStoneController = spawned.GetComponentInChildren<SealStoneController>();
        if (sealStoneController != null)
        {
            sealStoneController.Spawner = this;
            sealStoneController.MonsterIndex = sealstone_index[GM.QuestLevel - 1];
            sealStoneController.OnSpawned();
        }

        return spawned;
    }
}
