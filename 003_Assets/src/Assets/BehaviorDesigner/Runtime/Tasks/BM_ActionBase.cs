/*
 * Provides a base behavior-tree action that filters each tick through pause and interrupt checks,
 * then splits the work into a timer-paced FixedUpdate step and a per-frame Update step. It also
 * provides an attack action built on that base. OnUpdate returns Success when a cancelable task
 * has been paused. It returns Running while the tree is paused, or interrupted outside a
 * BM_Interrupt subtree, and only then calls FixedUpdate and Update. Subclasses reach the owner's
 * BehaviorTree, MonsterController and Animator through lazily cached properties. BM_Attack issues
 * its command queue once the target is in range, ends on timeouts, target loss or the animator
 * returning to idle, and undoes its custom rotation in OnEnd.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}WaitIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    [System.Serializable]
    public abstract class BM_ActionBase : Action , ITask
    {
        //TaskID checker
        public int TaskID;

        //Task shared spec
        protected static System.Random rnd = new System.Random();
        /// <summary>
        /// Null until the first OnUpdate after OnStart; once it exists, the initial FixedUpdate(0)
        /// has already run.
        /// </summary>
        private BehaviorTimer perDelayTimer = null;
        private global::BehaviorTree _behaviorTree;
		private global::MonsterController _monsterController;
        private Animator _animator;

        /// <summary>
        /// When true, a pause received through OnPause makes the next OnUpdate return Success
        /// instead of doing any work.
        /// </summary>
        public bool isCancelableByPauseBehavior = true;

        //Task shared variables
        protected bool isPaused = false;

        //ITask interface
        private Task parentTask;

        protected BM_ActionBase()
            : base()
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            // The same task object can be started many times, so the per-run state is cleared here
            // on each start.
            TaskID = this.GetHashCode();
    		
            //Shared spec
            perDelayTimer = null;
            isPaused = false;
        }

        protected global::BehaviorTree behaviorTree
        {
            get
            {
                // A missing or destroyed component compares equal to null in Unity, so the lookup
                // is retried on each access until it finds one.
                if (_behaviorTree == null)
                {
                    _behaviorTree = this.gameObject.GetComponent<global::BehaviorTree>();
                }

                return _behaviorTree;
            }
        }
		
		protected global::MonsterController monsterController
		{
			get
			{
				if (_monsterController == null)
				{
					_monsterController = this.gameObject.GetComponent< global::MonsterController>();
				}

				return _monsterController;
			}			
		}

        protected Animator animator
        {
            get
            {
                if (_animator == null)
                {
                    // Searches this object and all its children, so the Animator may sit on a
                    // child model.
                    _animator = this.transform.GetComponentInChildren<Animator>();
                }

                return _animator;
            }
        } 

        public override void OnEnd()
        {
			// A dead monster is left as it is; only a living one loses its target and is stopped.
			if (monsterController != null && monsterController.HP.IsAlive)
			{
				monsterController.ClearTargetController();
				monsterController.Stop(true);
            }

            isPaused = false;
        }

        protected virtual TaskStatus Update()
        {
            return TaskStatus.Running;
        }

        protected virtual TaskStatus FixedUpdate(float deltaTime)
        {
            return TaskStatus.Running;
        }

        protected virtual bool ReturnSuccess()
        {
            // Both conditions are needed: a task with isCancelableByPauseBehavior off ignores
            // pauses entirely.
            if (isCancelableByPauseBehavior && isPaused)
            {
                return true;
            }

            return false;
        }

        protected virtual bool ReturnRunning()
        {
            // Checked before any task work on every tick, so a paused tree freezes the task in
            // Running without touching its timers.
            if (behaviorTree.IsPaused) // 항상 체크함 Running 조건
            {
                return true;
            }

            // An interrupted tree holds this task in Running unless some ancestor is a
            // BM_Interrupt; inside such a subtree the task keeps working.
            if (behaviorTree.IsInturrupted && this.FindTaskInParents<BM_Interrupt>() == null) // 항상 체크함 Running이 먼저 체크됨
            {
                return true;
            }

            return false;
        }

        protected Task FindTaskInParents<T>()
        {
            Task outputTask = null;

            Task parent = this.parentTask;

            while (parent != null)
            {
                if (parent is T)
                {
                    outputTask = parent;
                    break;
                }

                // Every ancestor reached must implement ITask, since the cast throws on any other
                // Task.
                parent = ((ITask)parent).GetParent();
            }

            return outputTask;
        }

        // The task is running if it hasn't reached a success or failure state
        public override TaskStatus OnUpdate()
        {
            base.OnUpdate();
            // Checked before ReturnRunning, so a cancelable paused task ends with Success even
            // while the tree itself is paused.
            if (this.ReturnSuccess() == true)
            {
                return TaskStatus.Success;								// Succeess TaskStatus
            }

            if (ReturnRunning() == true)
            {
                return TaskStatus.Running;								// Running TaskStatus
            }

            // On the first tick after OnStart, FixedUpdate runs at once with a zero step and the
            // timer starts.
            if (perDelayTimer == null) // FIXED UPDATE
            {
                perDelayTimer = new BehaviorTimer(100f);
                TaskStatus result = FixedUpdate(0);
                if (result == TaskStatus.Failure || result == TaskStatus.Success)
                    return result;

            }
            else if (perDelayTimer.Update(UnityEngine.Time.deltaTime))
            {
                perDelayTimer.Reset();
                // The step passed is the timer's MilliSeconds converted to seconds; for example,
                // 100 becomes 0.1.
                TaskStatus result = FixedUpdate(perDelayTimer.MilliSeconds.Parse<float>() / 1000);
                if (result == TaskStatus.Failure || result == TaskStatus.Success)
                    return result;
            }

             // Reached on every tick that FixedUpdate did not end, including the first one.
             return Update();
        }

        public override void OnPause(bool paused)
        {
            base.OnPause(paused);
            isPaused = paused;
        }

        public Task GetParent()
        {
            return parentTask;
        }

        public void SetParent(Task parent)
        {
            parentTask = parent;
        }

        public bool IsSuccess()
        {
            // Returns true on every call, whatever the task's actual outcome.
            return true;	// Static Success
        }
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}InverterIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    [System.Serializable]
    public class BM_Attack : BM_ActionBase
    {
        /// <summary>
        /// Up to five queued commands; entries left as Command.None are dropped when the queue is
        /// built.
        /// </summary>
        public Command command_1 = Command.None;
        public Command command_2 = Command.None;
        public Command command_3 = Command.None;
        public Command command_4 = Command.None;
        public Command command_5 = Command.None;

        public bool isRandomLastCommand;
		
        public float attackDistanceMin;
        public float attackDistanceMax = 99f;
        /// <summary>
        /// When this elapses the attack ends, but only while monsterController.custom_state_name is
        /// empty.
        /// </summary>
        public int maxTimeMS = 10000;

        public bool isGazeTarget;
        /// <summary>
        /// GazeFoolTimeMS delays the start of turning; GazeDuringMS then limits how long turning
        /// lasts, and 0 or less means no limit.
        /// </summary>
        public int GazeFoolTimeMS;	// Timer
        public int GazeDuringMS;	// Timer

        public bool isDashToTarget;

        public float gazeSpeed = 80f;
        public float dashReadyMS;
        public float dashSpeed = 5f;
        public float dashMS;

        /// <summary>
        /// Yaw in degrees applied once when the attack starts, and reversed in OnEnd only if the
        /// attack actually started.
        /// </summary>
        public int customAngleTarget;

        private BehaviorTimer motionTimer;
        private BehaviorTimer maxTimeTimer;
        private BehaviorTimer idleTimer;
        private BehaviorTimer maxGazeDuring;
        private BehaviorTimer gazeFoolTimeTimer;
        private BehaviorTimer dashReadyTimer;

        /// <summary>
        /// Rebuilt on each read, so the random trim of the last command is rolled again every time.
        /// Example: None, A, None, B gives A, B, which may then become just A.
        /// </summary>
        private Command[] commands
        {
            get
            {
                List<Command> resultCommands;
                resultCommands = new List<Command>() { command_1, command_2, command_3, command_4, command_5 };

                resultCommands.RemoveAll(x => x == Command.None);

                if (isRandomLastCommand == true && resultCommands.Count > 1)
                {
                    // The integer overload's upper bound is exclusive, so the roll is 1..99.
                    // Values 31..99 (69 of 99) drop the last command.
                    if (UnityEngine.Random.Range(1, 100) > 30)
                    {
                        resultCommands = resultCommands.Take(resultCommands.Count - 1).ToList();
                    }
                }

                return resultCommands.ToArray();
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // Uses Stop(false), in contrast to the Stop(true) in the base OnEnd.
            monsterController.Stop(false);

            motionTimer = null;
            maxTimeTimer = new BehaviorTimer(maxTimeMS);
            dashReadyTimer = new BehaviorTimer(dashReadyMS);
			
            idleTimer = new BehaviorTimer(1f);
            // A non-positive duration is replaced by int.MaxValue, so gazing never times out.
            maxGazeDuring = new BehaviorTimer(GazeDuringMS <= 0 ? int.MaxValue : GazeDuringMS);
            gazeFoolTimeTimer = new BehaviorTimer(GazeFoolTimeMS);
            // Picks the target before the first Update, which bails out with Success if none is
            // found.
            monsterController.SearchTargetController();
        }

        protected override TaskStatus Update()
        {
            // 시간 Delta 업데이드
            if (motionTimer != null) motionTimer.Update(Time.deltaTime);
            maxTimeTimer.Update(Time.deltaTime);

            dashReadyTimer.Update(Time.deltaTime);
            idleTimer.Update(Time.deltaTime);
            gazeFoolTimeTimer.Update(Time.deltaTime);

            // The gaze-duration countdown only starts after the gaze delay has passed.
            if (gazeFoolTimeTimer.IsOver() == true)
            {
                maxGazeDuring.Update(Time.deltaTime);
            }


            if (monsterController.enableAttack == false ||																							// 공격 끝남
                (maxTimeTimer.IsOver() && monsterController.custom_state_name == string.Empty))															// MaxTime 초과함
            {
                return TaskStatus.Success;
            }

            global::MoveController targetController = monsterController.TargetController;

            // 타겟 죽거나 끝남
            if (targetController == null || !targetController.HP.IsAlive)
            {
                return TaskStatus.Success;
            }

            // Before the attack is issued, leaving the range ends the task; after it is issued,
            // the range no longer matters.
            if (motionTimer == null && isInAttackRange() == false)
            {
                return TaskStatus.Success;
            }

            // Holds the task in Running until idleTimer's CheckTime drops to zero or below, so the
            // first attack is always delayed.
            if (idleTimer.CheckTime() > 0) // 1초 타이머
            {
                return TaskStatus.Running;
            }

            // The motionTimer doubles as the flag that AttackTo has been called, so the command
            // queue is issued only once per run.
            if (isInAttackRange() == true && motionTimer == null) // 공격 범위 검사.
            {
               if (customAngleTarget != 0) monsterController.transform.Rotate(0f, customAngleTarget, 0f);

                motionTimer = new BehaviorTimer(500);
                monsterController.AttackTo(commands, null, 0f, isGazeTarget);	// 명령큐 실행 ~ 시간초 증가
            }
            else
            {
                // Reached only after the attack was issued. Finishes once the animator, on layer 0
                // and out of transition, is back in the idle state, checked after more than 1000
                // elapsed on maxTimeTimer.
                if (animator != null && maxTimeTimer.elapse > 1000 && animator.IsInTransition(0) == false)
                {
                    AnimatorStateInfo animStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    if (animStateInfo.nameHash == global::BehaviorTree.idle_State)
                    {
						return TaskStatus.Success;
                    }
                }

                // A second finish check keyed on the motion timer having passed its 500 by a
                // further 500.
                if (animator != null && motionTimer.CheckTime() <= -500 && animator.IsInTransition(0) == false)
                {
                    if (animator.GetCurrentAnimatorStateInfo(0).nameHash == global::BehaviorTree.idle_State)
                        return TaskStatus.Success;
                }
            }

            // Dashes forward only in the window from the end of the dash-ready wait until dashMS
            // past it; outside that window, a dash-enabled attack keeps movement at zero.
            if (isDashToTarget && dashReadyTimer.IsOver() && dashReadyTimer.OverTime() <= dashMS)
            {
                monsterController.Move(transform.forward.normalized * dashSpeed);
            }
            else if (isDashToTarget)
            {
                monsterController.Move(Vector3.zero);
            }

            if (isGazeTarget == true && monsterController.TargetController != null && maxGazeDuring.CheckTime() > 0 && gazeFoolTimeTimer.IsOver())
            {
                float angle = GetTargetAngle();
                // A ±10 degree dead band keeps the monster from jittering once it roughly faces
                // the target. For example, at gazeSpeed 80 and a 0.02 frame, each turn is 1.6
                // degrees.
                if (angle > 10f)
                {
                    transform.Rotate(0f, gazeSpeed * Time.deltaTime, 0f);
                }
                else if (angle < -10f)
                {
                    transform.Rotate(0f, -gazeSpeed * Time.deltaTime, 0f);
                }
            }

            return TaskStatus.Running;
        }

        /// <summary>
        /// Both bounds are inclusive, so a distance exactly equal to attackDistanceMin or
        /// attackDistanceMax counts as in range.
        /// </summary>
        private bool isInAttackRange()
        {
            if (Util.GetDistanceBetweenController(monsterController, monsterController.TargetController) >= attackDistanceMin &&
                 Util.GetDistanceBetweenController(monsterController, monsterController.TargetController) <= attackDistanceMax)
            {
                return true;
            }

            return false;
        }

        float GetTargetAngle()
        {
            Vector3 targetDir = (monsterController.TargetController.transform.position - monsterController.transform.position).normalized;
            float angle = Vector3.Angle(monsterController.transform.forward, targetDir);
            // The unsigned angle from Vector3.Angle (0..180) gets a sign from AngleDir, so
            // positive means the target lies to the right.
            return angle * AngleDir(monsterController.transform.forward, targetDir, Vector3.up);
        }

        /// <summary>
        /// Example: fwd (0,0,1) and targetDir (1,0,0) give a cross product of (0,1,0), a positive
        /// dot with up, and a result of 1. Collinear vectors give 0.
        /// </summary>
        public int AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
        {
            Vector3 perp = Vector3.Cross(fwd, targetDir);
            float dir = Vector3.Dot(perp, up);

            if (dir > 0.0)
            {
                return 1;
            }
            else if (dir < 0.0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public override void OnEnd()
        {
            // Captured before motionTimer is cleared; the rotation is undone after base.OnEnd has
            // stopped the monster.
            bool isRotated = motionTimer != null;
            motionTimer = null;
            dashReadyTimer = null;
            base.OnEnd();

            if (customAngleTarget != 0 && isRotated) monsterController.transform.Rotate(0f, -customAngleTarget, 0f);
        }
    }
}
