/*
 * Base for repeatable monster spawners. Init finds the parent Mother, runs the base setup and then
 * the subclass Pooling. Update moves the shared coroutine scheduler forward, and that carries out
 * queued spawns. Each spawned monster gets this spawner's game object as its only patrol target,
 * and it starts combat first when the state is Attack.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UnlimitedMonsterBaseSpanwner : UnlimitedSpawner
{
	protected MonsterController controller;
	protected Mother mother;

	public override void Init()
	{
		mother = GetComponentInParent<Mother>();

		base.Init();
		
		Pooling();
	}
	
	protected override void Update()
	{
		scheduler.UpdateAllCoroutines(Time.frameCount, Time.time);
	}

    public virtual void OnAttack()
    {
        SetState(State.Attack);
        Spawn();

        mother.DieSpawner(this);
        mother.EndSpawner(this);
    }

    public override void OnSuicide()
    {
        if (curState != State.None &&
			curState != State.End)
        {
            	controller.OnPlayerSuccess();
        }
    }

    protected override void SpawnCoroutine()
    {
        controller = spawned.GetComponent<MonsterController>();

        List<GameObject> targets = new List<GameObject>();
        targets.Add(gameObject);

        switch (curState)
        {
            case State.Attack:
                controller.StartCombat();
                break;
        }

        controller.Patrol(targets.ToArray());
    }
	
	protected abstract void Pooling();
}
