/*
 * Abstract composite that sets itself as each child's parent on awake, and runs only while every
 * ancestor reports success. IsSuccess returns CanExecute, so each ancestor's own check also climbs
 * its chain. Every ancestor is cast to ITask. Component lookups are cached lazily, and OnStart has
 * the monster controller search for a target.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
public abstract class BM_Composite : Composite, ITask
{
    /// <summary>
    /// Shared by all subclasses. Seeding from DateTime.Second gives only 60 possible seeds, 0 to
    /// 59.
    /// </summary>
    protected static System.Random rnd = new System.Random(DateTime.Now.Second);
    MonsterController _monsterController;
    global::BehaviorTree _behaviorTree;

    public override void OnStart()
    {
        base.OnStart();
        monsterController.SearchTargetController();
    }
    protected MonsterController monsterController
    {
        get
        {
            if (_monsterController == null)
            {
                _monsterController = gameObject.GetComponent<MonsterController>();
            }
            return _monsterController;
        }
    }


    protected global::BehaviorTree behaviorTree
    {
        get
        {
            if (_behaviorTree == null)
            {
                _behaviorTree = gameObject.GetComponent<global::BehaviorTree>();
            }
            return _behaviorTree;
        }
    }
	public override void OnAwake() {
		base.OnAwake();
		// A child that does not implement ITask throws InvalidCastException here.
		this.children.ForEach(delegate(Task task) { ((ITask)task).SetParent(this); });
	}
    /// <summary>
    /// Walks upward until it reaches a null parent. For root, A, B, where B's parent A fails, the
    /// loop stops at A and returns false.
    /// </summary>
    protected bool IsParentsSuccess()
    {
        bool result = true;
        Task parent = GetParent();
        while (parent != null)
        {
            if (!((ITask)parent).IsSuccess())
            {
                result = false;
                break;
            }
            parent = ((ITask)parent).GetParent();
        }
        return result;
    }
    public override bool CanExecute()
    {
        return IsParentsSuccess();
    }

    public override void OnEnd()
    {
        base.OnEnd();
    }
    public override void OnChildStarted(int childIndex)
    {
        base.OnChildStarted(childIndex);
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
