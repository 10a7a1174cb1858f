/*
 * Base for spawners that build an equipped character. It keeps one item index per equipment slot,
 * lets SetItems overwrite them from a list, and owns a CombineCharacter that subclasses use to
 * build the model; that character is despawned when this component is destroyed. Here Spawn
 * returns null and Update does nothing, and ending a spawned character despawns it instead of
 * destroying it.
 */
using UnityEngine;
using BMNet;
using System.Collections.Generic;

public class PlayerBaseSpawner : Spawner
{
    /// <summary>
    /// These defaults stay in place for any slot that SetItems finds no item for.
    /// </summary>
    public int weapon = 20000;
    public int upper = 31000;
    public int lower = 32000;
    public int head = 30000;
    public int gloves = 33000;
    public int boots = 34000;

    protected CombineCharacter character = new CombineCharacter();

    public override void Init()
    {
        SetCachedTransform();	
    }

    /********************************************************************/

    // protected PlayerSpawner 로 이동.
    public override GameObject Spawn()
    {
        return null;
    }

    // Player와 Comrade의 경우 제거되지 않고 계속 유지한다.
    public override void OnSpawnedEnd()
    {
        Despawn();
    }

    protected override void Update()
    {
    }

    // 인 게임으로 들어갈때 장비 정보를 흭득한다.
    public void SetItems( List< SecureSDataItem > items )
    {
        int count = items.Count;
        for( int i = 0 ; i < count ; ++i )
        {
            SecureSDataItem item = items[ i ];
            // All four weapon types fill the one weapon slot, so when the list holds several
            // weapons the last one wins; other item types change no slot.
            switch( item.Type )
            {
                case ItemType.Gauntlet:
                case ItemType.Blade:
                case ItemType.Lance:
                case ItemType.Shackle:
                    weapon = item.Index;
                    break;

                case ItemType.Head:
                    head = item.Index;
                    break;

                case ItemType.Upper:
                    upper = item.Index;
                    break;

                case ItemType.Lower:
                    lower = item.Index;
                    break;

                case ItemType.Gloves:
                    gloves = item.Index;
                    break;

                case ItemType.Boots:
                    boots = item.Index;
                    break;
            }
        }
    }

    private void OnDestroy()
    {
        character.Despawn();
    }
}
