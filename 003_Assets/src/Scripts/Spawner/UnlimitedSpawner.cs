/*
 * Caches its pose on Init. DropItem acts only for quest type None with a non-empty drop list: it
 * creates the drop prefab at the spawned object and hands it the list.
 */
using UnityEngine;
using BMNet;

public class UnlimitedSpawner : ItemBaseSpawner
{
	public override void Init()
	{
		SetCachedTransform();
	}

    public override void DropItem()
    {
        if (GameMgr.quest_data.QuestType == QuestType.None)
        {
            if (drop_items == null || drop_items.Count == 0)
            {
                return;
            }

            GameObject coinObj = Instantiate(drop_prefab, spawned.transform.position, Quaternion.identity) as GameObject;
            DropItem drop = coinObj.GetComponent<DropItem>();

            drop.Init(drop_items);
        }
    }
}
