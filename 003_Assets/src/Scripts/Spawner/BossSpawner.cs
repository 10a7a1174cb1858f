/*
 * Adds per-body-part drops to the monster spawner: head, chest and tail each have their own item,
 * imported from the boss map data.
 */
using UnityEngine;
using BMNet;

public class BossSpawner : MonsterSpawner
{
    private ItemData head_item;  
    private ItemData chest_item;
    private ItemData tail_item; 

    public override void DropBodyParts(BodyParts parts, Vector3 pos)
    {
        ItemData item = null;
        switch (parts)
        {
            case BodyParts.Head: item = head_item; break;
            case BodyParts.Chest: item = chest_item; break;
            case BodyParts.Tail: item = tail_item; break;
        }

        // A part outside the three cases leaves item null, and that null is passed to
        // DropItem.Init as is. drop_prefab exists only if drop_items was non-empty at Init.
        GameObject o = Instantiate(drop_prefab, Util.GetGroundContact(pos), Quaternion.identity) as GameObject;
        DropItem i = o.GetComponent<DropItem>();        
        i.Init(item);
    }

    public override void ImportMapInfo<T>(T data)
    {
        SpawnBossData import_data = data as SpawnBossData;
        drop_items = import_data.drop_items;
        head_item = import_data.parts1_item;
        chest_item = import_data.parts2_item;
        tail_item = import_data.parts3_item;
    }
}
