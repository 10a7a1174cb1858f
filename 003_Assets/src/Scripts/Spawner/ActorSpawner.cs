/*
 * Spawns one friendly actor chosen by quest level. Init reads the monster index from actor_index
 * and looks up the actor's name, level and prefab, then Pooling builds one hidden instance. Spawn
 * later detaches that instance into the world and starts its combat. When no usable prefab
 * results, the spawner unregisters from its Mother and destroys itself. OnPicked spawns the actor
 * and moves the state to Encounter.
 */
using UnityEngine;
using BMNet;

public class ActorSpawner : MonsterBaseSpawner
{
    protected GameObject actor_prefab;

    private int level;

    public int[] actor_index = new int[5];
    private string npc_name = string.Empty;

    public override void Init()
    {
        mother = GetComponentInParent<Mother>();

        ///0번부터 보면, 0번이라는 의미는 1차 퀘스트 or 1차 퀘스트 초보 몹이란 의미이다.
        int npc_index = actor_index[GM.QuestLevel - 1];
        SecureSDataMonster monster_data = null;

        ///스폰할 데이터가 있다면 
        if (npc_index != 0)
        {
            ///리스트 중에 해당 인덱스의 값을 다시 찾아본다 (0번 2중 벨리데이션)
            monster_data = SystemDataMgr.Instance.MonsterMgr.Find(npc_index);

            ///몬스터가 있고 
            if (monster_data != null)
            {
                ///몬스터의 이름을 바꿔서 써라
                npc_name = Util.LocalizedNameString(npc_index.ToString());
                ///몬스터의 레벨을 복사해와라
                level = monster_data.Level;
                ///파일시스템에서 로드 해 와라 
                actor_prefab = ResourcesMgr.LoadResource("Monster/" + monster_data.resource) as GameObject;
            }
        }

        // 만약 엑터(몬스터)가 없으면
        if (actor_prefab == null)
        {
            mother = GetComponentInParent<Mother>();
            mother.RemoveUnusedSpawner(this);
            Destroy(gameObject);
            return;
        }

        // SetCachedTransform runs before Pooling, which parents the hidden instance under
        // cachedTransform. Init does not call the base Init, so this is the only Pooling call.
        SetCachedTransform();
        Pooling();
        SetState(State.None);
    }

    public override GameObject Spawn()
    {
        spawned.SetActive(true);
        cachedSpawnedTransform.parent = null;
        cachedSpawnedTransform.position = cachedPosition;
        cachedSpawnedTransform.rotation = cachedRotation;

        if (controller != null)
        {
            ActorController e = controller as ActorController;
            e.Spawner = this;
            // The index is read again from actor_index with the current QuestLevel rather than
            // stored at Init.
            e.MonsterIndex = actor_index[GM.QuestLevel - 1];
            e.OnSpawned();
            e.StartCombat();
        }

        return spawned;
    }

    protected override void Pooling()
    {
        spawned = Instantiate(actor_prefab) as GameObject;
        spawned.SetActive(true);

        ActorController e = spawned.GetComponent<ActorController>();
        if (e != null)
        {
            controller = e;
            e.SetCharacterInfo(npc_name, level);
            e.LoadAdditionalData();
            e.IsFriend = true;
        }

        cachedSpawnedTransform = spawned.transform;
        cachedSpawnedTransform.parent = cachedTransform;
        cachedSpawnedTransform.localPosition = Vector3.zero;
        cachedSpawnedTransform.localRotation = Quaternion.identity;

        spawned.SetActive(false);
    }

    public void OnPicked()
    {
        Spawn();
        SetState(State.Encounter);
    }

    public override void ImportMapInfo<T>(T data)
    {
    }
}
