/*
 * Base for monster spawners grouped under a Mother. Init finds the Mother and pools one hidden
 * instance. The On* signals move the state from None to Attack, Wait, Encounter or Patrol and
 * spawn the instance, while combat, damage, death and end events go back to the Mother.
 * SpawnCoroutine gives the spawned controller the action matching the state. After OnSpawnedEnd
 * the state is None again, so a later signal can spawn once more.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public abstract class MonsterBaseSpawner : ItemBaseSpawner
{
    public GameObject[] patrolPoints; //몬스터가 걸어다닐 경로 정보들 

    protected MonsterController controller;
    protected Mother mother;

    public override void Init()
    {
        mother = GetComponentInParent<Mother>();

        base.Init();
        // Pooling comes after the base Init, so subclasses can rely on mother and the loaded drop
        // prefab.
        Pooling();
    }

    protected override void Update()
    {
        // Drives this spawner's coroutine scheduler by frame count and time, in place of the base
        // Update.
        scheduler.UpdateAllCoroutines(Time.frameCount, Time.time);
    }

    public virtual void OnAttack()
    {
        // End and Encounter ignore attack signals. From None, the state is set before Spawn so the
        // spawn starts in Attack.
        if (curState == State.End || curState == State.Encounter) return;

        //아직 만들어지지 않았을 때
        if (curState == State.None)
        {
            SetState(State.Attack);
            ///그리고 스폰하자 
            Spawn();
        }
        else if (curState == State.Idle || curState == State.Wait || curState == State.Patrol)
        {
            ///만들어진 애들이 대기 중이거나 순찰 중일 때는 여기로 온다. 이 때는 스폰을 할 필요는 없고, 
            //또, 컨트롤러 객체가 존재하는지도 확인한다.
            if (controller != null)
            {
                ///공격 모드로 상태가 변경된다.
                controller.StartCombat();
            }
            else
            {
                //컨트롤러가 없으면 여기 상태를 변경한다. 
                SetState(State.Attack);
            }
        }
    }
    public virtual void OnWait()
    {
        if (curState == State.End) return;

        if (curState == State.None)
        {
            SetState(State.Wait);
            Spawn();
        }
    }

    public virtual void OnEncounter()
    {
        if (curState == State.End) return;

        if (curState == State.None)
        {
            SetState(State.Encounter);
            Spawn();
        }
    }

    public virtual void OnPatrol()
    {
        if (curState == State.End) return;

        if (curState == State.None)
        {
            SetState(State.Patrol);
            Spawn();
        }
    }

    public override void OnStartCombat()
    {
        mother.StartCombat();
    }

    public override void OnDamage(float remain_hp)
    {
        mother.Hit(remain_hp);
    }

    public override void OnSuicide()
    {
        if (curState != State.None && curState != State.End)
        {
            controller.OnPlayerSuccess();
        }
    }

    public override void OnDie()
    {
        mother.RemoveSpawner(this);
    }

    protected override void SpawnCoroutine()
    {
        controller = spawned.GetComponent<MonsterController>();
        controller.Spawner = this;

        // pp stays empty unless the state is Patrol and points exist, and Patrol is called in
        // every case. In state Attack, the controller gets StartCombat and then Patrol with an
        // empty array.
        List<GameObject> pp = new List<GameObject>();

        switch (curState)
        {
            case State.Wait:
                controller.Wait();
                break;
            case State.Encounter:
                controller.Encounter();
                break;
            case State.Patrol:
                if (patrolPoints != null && patrolPoints.Length > 0)
                {
                    pp.AddRange(patrolPoints);
                }
                break;
            case State.Attack:
                controller.StartCombat();
                break;
        }

        controller.Patrol(pp.ToArray());
    }

    public override void DropItem()
    {
        // Drops spawn only for the MONSTER_LANTING quest type, at the monster's current position.
        if (GameMgr.quest_data.QuestType == QuestType.MONSTER_LANTING)
        {
            if (drop_items == null || drop_items.Count == 0) return;

            GameObject o = Instantiate(drop_prefab, spawned.transform.position, Quaternion.identity) as GameObject;
            DropItem i = o.GetComponent<DropItem>();
            i.Init(drop_items);

            base.DropItem();
        }
    }

    public override void OnSpawnedDie()
    {
        // The Mother is told first; the base then schedules the drop half a second later.
        mother.DieSpawner(this);
        base.OnSpawnedDie();
    }

    public override void OnSpawnedEnd()
    {
        SetState(State.None);
        Despawn();
        mother.EndSpawner(this);
    }

    protected abstract void Pooling();

}
