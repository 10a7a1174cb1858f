/*
 * Drives a monster through a short weaving sequence around its current target as a behaviour tree
 * action. OnStart sets how many loops to run. Each Update tick then picks a step point with
 * WhereToGo, sends the move, and waits until the point is reached or overTimer runs out before
 * counting loops down, with a pause from timer between steps. The monster keeps turning toward the
 * target while it weaves. The task returns Success once weaving is switched off, the target is
 * missing, dead, too near or out of range, or the loops are used up, and OnEnd hands movement back
 * to the navigation agent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
[TaskIcon("{SkinColor}WaitIcon.png")]
public class BM_Weaving : BM_ActionBase
{
    /// <summary>
    /// When set, OnStart lowers the loop count by a random amount, so a loopCount of 2 runs either
    /// 2 or 1 loops.
    /// </summary>
    public bool isLoopRandomIntheSet;

    /// <summary>
    /// Longest time, in milliseconds, a single step may take before the monster gives up on its
    /// point.
    /// </summary>
    public int maxTimeMS = 3000;
    public int loopCount = 2;
    /// <summary>
    /// Distance of each step from the monster's current position; see WhereToGo.
    /// </summary>
    public float weavingWidth = 3.0f;

    /// <summary>
    /// Guarding replaces the step command with WideShield, and GetSpeed halves the speed.
    /// </summary>
    public bool isGuarding = false;
    /// <summary>
    /// Weaving ends with Success when the target is nearer than the minimum or at least the maximum
    /// away.
    /// </summary>
    public float remainMinTargetDistance = 2.0f;
    public float remainMaxTargetDistance = 20.0f;
    /// <summary>
    /// Lance mode turns every chosen command into Run in WhereToGo.
    /// </summary>
    public bool isLance = false;


    /// <summary>
    /// Current step destination; null means no step is in progress and a new one may be chosen.
    /// </summary>
    private Vector3? movePoint;
    /// <summary>
    /// timer is the pause before each step; overTimer caps one step at maxTimeMS and stays null
    /// until the first step is sent.
    /// </summary>
    private BehaviorTimer timer;
    private BehaviorTimer overTimer;

    /// <summary>
    /// Loops still to run for this activation.
    /// </summary>
    private int _loopCount;

    public override void OnStart()
    {
        base.OnStart();
        // The 1000 ms pause also applies before the very first step.
        timer = new BehaviorTimer(1000);

        movePoint = null;
        // Next(loopCount) returns 0 to loopCount - 1, so the result stays at least 1 whenever
        // loopCount is positive.
        _loopCount = loopCount - (isLoopRandomIntheSet ? new System.Random().Next(loopCount) : 0);
        monsterController.SearchTargetController();
    }



    protected override TaskStatus Update()
    {
        timer.Update(Time.deltaTime);
		// overTimer is null until the first step has been sent.
		if (overTimer != null)
			overTimer.Update (Time.deltaTime);
        if (!monsterController.enableWeaving)
        {
            return TaskStatus.Success;
        }
        if (monsterController.TargetController == null)
        {
            return TaskStatus.Success;
        }

		if (_loopCount <= 0) {
			return TaskStatus.Success;
		}

        if (monsterController == null)
        {
            return TaskStatus.Inactive;
        }
        if (Vector3.Distance(monsterController.TargetController.transform.position, transform.position) < remainMinTargetDistance)
        {
            return TaskStatus.Success;
        }
        if (monsterController.TargetController.HP.IsAlive && Util.GetDistanceBetweenController(monsterController, monsterController.TargetController) < remainMaxTargetDistance && _loopCount > 0)
        {
            // A step counts as finished when the monster is within 0.1 units of its point or has
            // run past maxTimeMS.
            if (movePoint != null)
                if (Vector3.Distance((Vector3)movePoint, transform.position) <= 0.1f || overTimer.CheckTime() <= 0)
                {
                    timer.Reset();
					monsterController.Stop(true);
                    movePoint = null;
                    // Next(3) yields 0, 1 or 2, so a finished step may count as no loop, one or
                    // two; _loopCount can go below zero, which the earlier check treats as done.
                    _loopCount -= new System.Random(DateTime.Now.Second).Next(3);
                }

            // A new step starts only after the pause timer is over.
            if (movePoint == null && timer.IsOver() && _loopCount > 0)
            {
                MoveInfo info = WhereToGo();
                movePoint = info.pos;
				overTimer = new BehaviorTimer(maxTimeMS);
                monsterController.MoveTo((Vector3)movePoint, info.runAni, GetSpeed(info.speed), 1f, false, isGuarding ? Command.WideShield : info.cmd);
            }

            if (monsterController.TargetController != null)
            {
                // Turns at twice the angle per second, so a target 45 degrees off turns at 90
                // degrees per second and slows as it lines up; within 10 degrees no turn is made.
                float angle = GetTargetAngle();
                if (angle > 10)
                {
                    monsterController.transform.Rotate(0, Mathf.Abs(angle) * 2 * Time.deltaTime, 0);
                }
                else if (angle < -10)
                {
                    monsterController.transform.Rotate(0, -Mathf.Abs(angle) * 2 * Time.deltaTime, 0);
                }
            }
            return TaskStatus.Running;
        }

        monsterController.Stop(true);
        return TaskStatus.Success;
    }


    /// <summary>
    /// Halves the speed when a lance animation is in stance 1 or when guarding; the two do not
    /// stack.
    /// </summary>
    float GetSpeed(float speedRun)
    {
        if ((monsterController.CharacterAnimation as LanceComradeAnimation) != null && (((LanceComradeAnimation)monsterController.CharacterAnimation).curStanceTo == 1))
        {
            return speedRun * 0.5f;
        }
        if (isGuarding)
        {
            return speedRun * 0.5f;
        }
        return speedRun;
    }

    bool IsThereAnyone(Vector3 pos)
    {
        return false;
    }
    /// <summary>
    /// Unsigned Vector3.Angle (0 to 180) given the sign from AngleDir, so a positive result means
    /// the target lies to the right.
    /// </summary>
    private float GetTargetAngle()
    {
        Vector3 dir = (monsterController.TargetController.transform.position - monsterController.transform.position).normalized;
        var angle = Vector3.Angle(monsterController.transform.forward, dir);
        return angle * AngleDir(monsterController.transform.forward, dir, Vector3.up);
    }
    /// <summary>
    /// Sign of the cross product's up component: 1 when targetDir is clockwise from fwd seen from
    /// above, -1 when counter-clockwise, 0 when parallel, including straight behind.
    /// </summary>
    public int AngleDir(UnityEngine.Vector3 fwd, UnityEngine.Vector3 targetDir, UnityEngine.Vector3 up)
    {
        UnityEngine.Vector3 perp = UnityEngine.Vector3.Cross(fwd, targetDir);
        float dir = UnityEngine.Vector3.Dot(perp, up);

        if (dir > 0.0f)
        {
            return 1;
        }
        else if (dir < 0.0f)
        {
            return -1;
        }
        else
        {
            return 0;
        }

    }



    /// <summary>
    /// 갈곳을 정하자
    /// </summary>
    MoveInfo WhereToGo()
    {
        Vector3 tdir = monsterController.TargetController.transform.position - transform.position;
        MoveInfo result;

        float targetDistance = monsterController.GetTargetDistance();
        List<MoveInfo> palceList = new List<MoveInfo>();
        // Too close: the only option is a back step, the direction to the target turned 180
        // degrees.
        if (targetDistance < remainMinTargetDistance)
        {
            palceList.Add(new MoveInfo()
            {
                cmd = Command.BackStep,
                speed = monsterController.speedWalk,
                runAni = new Vector2(0, -1),
                pos = transform.position + (Quaternion.AngleAxis(180, Vector3.up) * tdir).normalized * weavingWidth
            });
        }
        else
        {
            // Otherwise left, right or forward, each the direction to the target turned about the
            // up axis by -90, 90 or 0 degrees and scaled to weavingWidth; with the target straight
            // ahead and a width of 3, the left step lands 3 units to the monster's left.
            palceList.Add(new MoveInfo()
            {
                cmd = Command.LeftStep,
                speed = monsterController.speedWalk,
                runAni = new Vector2(-1, 0),
                pos = transform.position + (Quaternion.AngleAxis(-90, Vector3.up) * tdir).normalized * weavingWidth
            });
            palceList.Add(new MoveInfo()
            {
                cmd = Command.RightStep,
                speed = monsterController.speedWalk,
                runAni = new Vector2(1, 0),
                pos = transform.position + (Quaternion.AngleAxis(90, Vector3.up) * tdir).normalized * weavingWidth
            });
            palceList.Add(new MoveInfo()
            {
                cmd = Command.ForwardStep,
                speed = monsterController.speedWalk,
                runAni = new Vector2(0, 1),
                pos = transform.position + (Quaternion.AngleAxis(0, Vector3.up) * tdir).normalized * weavingWidth
            });

        }

        // Picks one of the options uniformly.
        int rndNum = rnd.Next(palceList.Count);
        result = palceList[rndNum];
        if (IsThereAnyone(result.pos))
        {
            foreach (MoveInfo pos in palceList)
            {
                result = pos;
                if (IsThereAnyone(result.pos))
                    break;
                result = new MoveInfo();
            }
        }
        if (isLance)
            result.cmd = Command.Run;
        return result;
    }

    public override void OnEnd()
    {
        base.OnEnd();
        // With a target present, re-enables the navigation agent and sends it toward the target's
        // position.
        if (monsterController.TargetController != null)
        {
            monsterController.naviAgent.enabled = true;
            monsterController.naviAgent.SetDestination(monsterController.TargetController.CachedTransform.position);
        }
    }
}
}
