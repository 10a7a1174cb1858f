/*
 * Wait action that succeeds once its BehaviorTimer, advanced by each frame's delta in Update, runs
 * out. OnEnd stamps the finish time, which the next OnStart reads.
 */
using UnityEngine;
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
[TaskIcon("{SkinColor}WaitIcon.png")]
public class BM_Wait : BM_ActionBase
{
    public float waitTimeMS = 500;

    BehaviorTimer tm;
    DateTime tm_wait = DateTime.Now;

    public override void OnStart()
    {
        base.OnStart();
        isCancelableByPauseBehavior = false;
        // A rerun that starts more than waitTimeMS after the last end gets a timer of 1. With 500,
        // a gap of 800 ends almost at once, while a gap of 200 waits the full 500.
        if (tm != null && (DateTime.Now - tm_wait).TotalMilliseconds > waitTimeMS)
        {
            tm = new BehaviorTimer(1);
        }
        else
        {
            tm = new BehaviorTimer(waitTimeMS);
        }
    }

    public override void OnPause(bool paused)
    {

    }

    protected override TaskStatus Update()
    {
        tm.Update(Time.deltaTime);
        if (tm.IsOver())
            return TaskStatus.Success;

        return TaskStatus.Running;
    }

    public override void OnReset()
    {
        tm.Reset();
    }

    public override void OnEnd()
    {
        tm_wait = DateTime.Now;
    }
}
}
