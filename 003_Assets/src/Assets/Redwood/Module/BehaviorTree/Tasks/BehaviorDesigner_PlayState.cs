/*
 * Plays one named animator state on a monster as a behaviour tree action and returns Success once
 * the animator has left that state. On its first Update it can turn the monster by
 * customAngleTarget and starts the animation. While the task runs it can also dash forward after a
 * delay and keep turning toward the target for a limited time. OnStart rebuilds the timers, and
 * OnEnd undoes the custom turn.
 */
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}InverterIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    [Serializable]
    public class BM_PlayState : BM_ActionBase
    {
        /// <summary>
        /// Turn rate in degrees per second while gazing; OnStart clamps this field itself to at
        /// most 200.
        /// </summary>
        public float gazeSpeed = 80f;
        public bool isGazeTarget = false;
        public bool isDashToTarget = false;
        public float dashSpeed = 5f;
        /// <summary>
        /// Delay before the dash starts and the limit on its length, both in milliseconds.
        /// </summary>
        public float dashReadyMS = 0;
        public float dashMS = 0;
        /// <summary>
        /// State name; a name without a dot is looked up under "Base Layer.".
        /// </summary>
        public string ani_state = string.Empty;
        public int customAngleTarget = 0;
        public bool ExitWhenEnemyFound = false;
        /// <summary>
        /// GazeFoolTimeMS delays the start of gazing, and GazeDuringMS limits how long it lasts,
        /// with 0 or less meaning no limit.
        /// </summary>
        public int GazeFoolTimeMS = 0;
        public int GazeDuringMS = 0;
        /// <summary>
        /// Null until the first Update starts the animation; OnEnd uses it to tell whether the
        /// custom turn was applied.
        /// </summary>
        BehaviorTimer motionTimer = null;
        BehaviorTimer dashReadyTimer;
        BehaviorTimer maxGazeDuring;
        BehaviorTimer gazeFoolTimeTimer;
        public override void OnStart()
        {
            base.OnStart();
            monsterController.Stop(true);

            motionTimer = null;
            dashReadyTimer = new BehaviorTimer(dashReadyMS);
            // A non-positive GazeDuringMS becomes Int32.MaxValue, which makes gazing effectively
            // unlimited.
            maxGazeDuring = new BehaviorTimer(GazeDuringMS <= 0 ? System.Int32.MaxValue : GazeDuringMS);
            gazeFoolTimeTimer = new BehaviorTimer(GazeFoolTimeMS);
            monsterController.SearchTargetController();
            gazeSpeed = gazeSpeed > 200f ? 200f : gazeSpeed;
        }


        protected override TaskStatus Update()
        {
            if (behaviorTree.IsPaused) return TaskStatus.Success;

            if (motionTimer != null)
                motionTimer.Update(UnityEngine.Time.deltaTime);

            dashReadyTimer.Update(UnityEngine.Time.deltaTime);
            gazeFoolTimeTimer.Update(UnityEngine.Time.deltaTime);
            // The gaze limit counts down only after the delay, so GazeDuringMS is measured from
            // when gazing starts.
            if (gazeFoolTimeTimer.IsOver())
                maxGazeDuring.Update(UnityEngine.Time.deltaTime);

            if (monsterController.TargetController != null && ExitWhenEnemyFound)
                return TaskStatus.Success;




            if (motionTimer == null)
            {
                if (customAngleTarget != 0)
                {
                    monsterController.transform.Rotate(0, customAngleTarget, 0);
                }


                // Comparison with the current state waits these 500 ms after Play so the animator
                // has time to enter the state.
                motionTimer = new BehaviorTimer(500);
                if (animator != null && ani_state.IndexOf(".") < 0)
                {
                    animator.Play(UnityEngine.Animator.StringToHash("Base Layer." + ani_state), 0);
                }
                else if (animator != null)
                {
                    animator.Play(UnityEngine.Animator.StringToHash(ani_state), 0);
                }
            }
            else if (motionTimer.IsOver() && animator != null)
            {
                // Success comes once the layer-0 state no longer matches the requested one, using
                // the same "Base Layer." prefix rule.
                if (animator.GetCurrentAnimatorStateInfo(0).nameHash != UnityEngine.Animator.StringToHash(ani_state.IndexOf(".") < 0 ? "Base Layer." + ani_state : ani_state))
                {
                    return TaskStatus.Success;
                }
            }


            // Dashes along the monster's facing at dashSpeed once dashReadyTimer is over and while
            // its OverTime() stays at most dashMS; at all other times a dashing task sends a zero
            // move, which holds the monster in place.
            if (isDashToTarget && dashReadyTimer.IsOver() && dashReadyTimer.OverTime() <= dashMS)
            {
                monsterController.Move(monsterController.transform.forward.normalized * dashSpeed);
            }
            else if (isDashToTarget)
            {
                monsterController.Move(UnityEngine.Vector3.zero);
            }

            // Turns at a fixed rate, such as 80 degrees per second, whenever the signed angle to
            // the target is beyond 10 degrees either way.
            if (isGazeTarget && monsterController.TargetController != null && maxGazeDuring.CheckTime() > 0 && gazeFoolTimeTimer.IsOver())
            {
                float angle = GetTargetAngle();
                if (angle > 10)
                {
                    monsterController.transform.Rotate(0, gazeSpeed * UnityEngine.Time.deltaTime, 0);
                }
                else if (angle < -10)
                {
                    monsterController.transform.Rotate(0, -gazeSpeed * UnityEngine.Time.deltaTime, 0);
                }
            }
            return TaskStatus.Running;
        }
        /// <summary>
        /// Signed angle: positive when the target lies to the right, negative to the left.
        /// </summary>
        private float GetTargetAngle()
        {
            UnityEngine.Vector3 dir = (monsterController.TargetController.transform.position - monsterController.transform.position).normalized;
            var angle = UnityEngine.Vector3.Angle(monsterController.transform.forward, dir);
            return angle * AngleDir(monsterController.transform.forward, dir, UnityEngine.Vector3.up);
        }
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

        public override void OnEnd()
        {
            // Read before motionTimer is cleared, because the turn happened only if the first
            // Update ran, and only then is it reversed.
            bool rotated = motionTimer != null;
            motionTimer = null;
            dashReadyTimer = null;
            base.OnEnd();
            if (customAngleTarget != 0 && rotated)
            {
                monsterController.transform.Rotate(0, -customAngleTarget, 0);
            }
        }



    }
}
