/*
 * Abstract decorator that holds its ITask parent link, caches the MonsterController at start and
 * stops it at end. IsSuccess reports CanExecute, so a composite's parent check can query it.
 */
using UnityEngine;
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
public abstract class BM_Decorator : Decorator, ITask
{
    protected static System.Random rnd = new System.Random();
    protected MonsterController monsterController;

    public override void OnStart()
    {
        monsterController = gameObject.GetComponent<MonsterController>();
    }
    public override void OnEnd()
    {
        // GetComponent gives null on objects without a MonsterController.
        if (monsterController != null)
            monsterController.Stop(true);
    }

    #region ITask
    private Task parentTask;

    public Task GetParent()
    {
        return parentTask;
    }
    public void SetParent(Task parent)
    {
        this.parentTask = parent;
    }

    public bool IsSuccess()
    {
        return CanExecute();
    }
    #endregion
}
}
