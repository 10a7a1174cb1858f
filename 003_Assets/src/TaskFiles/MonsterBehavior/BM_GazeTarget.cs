/*
 * Turns a monster in place to face its target after an initial foolTimeMS delay, optionally
 * side-stepping with a run command and a run animation. A static dictionary, keyed by the monster
 * controller's hash code and shared by every instance, records when the task last ended for each
 * monster. ReturnSuccess uses that record to end the task when it is re-entered within 1000 ms.
 * Update waits out the delay, then each frame takes the signed angle from GetTargetAngle and
 * AngleDir and rotates at a speed that depends on how far off that angle is. behaviorTree.IsGazing
 * is true from OnStart to OnEnd.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}WaitIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    public class BM_GazeTarget : BM_ActionBase
    {
        #region Field
        #region 公開

        /// <summary>
        /// Counted after the foolTimeMS delay, since Update compares CheckTime with its negative;
        /// with foolTimeMS 0, turning runs out after 5000 ms.
        /// </summary>
        public float maxRunningTimeMS = 5000;

        public float speedTurn = 100;

        public float foolTimeMS = 0;

        /// <summary>
        /// Tolerance in degrees for treating the target as faced.
        /// </summary>
        public float angleMinimum = 0.1f;

        public bool isBreakWhenInAngle = true;

        /// <summary>
        /// When true, running past maxRunningTimeMS adds 300 to the turn speed instead of ending
        /// the task, and the overshoot check is skipped.
        /// </summary>
        public bool isUseLastTurning = true;

        /// <summary>
        /// When true, no side-step command or run animation is set, and OnEnd skips base.OnEnd.
        /// </summary>
        public bool isParallel = false;
        #endregion
        #region 非公開

        /// <summary>
        /// Static, so entries outlive each task and are shared across all monsters; no entry is
        /// removed in this class.
        /// </summary>
        private static Dictionary<int, DateTime> lastCalls = new Dictionary<int, DateTime>();

        BehaviorTimer timer;

        /// <summary>
        /// Sign of the last turn: 1 for right, -1 for left, 0 before any turn. Used to detect
        /// crossing the target.
        /// </summary>
        int angleFlag = 0;

        /// <summary>
        /// 加速的な旋回速度
        /// </summary>
        float accelTurn;
        #endregion
        #endregion

        #region Method
        public override void OnStart()
        {
            #region C#
            base.OnStart();
            timer = new BehaviorTimer(foolTimeMS);
            angleFlag = 0;
            behaviorTree.IsGazing = true;
            monsterController.SearchTargetController();
            accelTurn = 0;
            #endregion
        }

        public override void OnPause(bool paused)
        {
            base.OnPause(paused);
        }

        /// <summary>
        /// プレイヤーキャラクターをターゲットしている間は、ゲイズしない
        /// </summary>
        /// <returns></returns>
        protected override bool ReturnSuccess()
        {
            #region C#
            // Hash codes identify monsters here, so two controllers with equal hash codes would
            // share one entry.
            if (lastCalls.ContainsKey(monsterController.GetHashCode()))
            {
                //最後に呼ばれてから、指定した時間が経過していないならスキップ
                if (((DateTime.Now - lastCalls[monsterController.GetHashCode()])).TotalMilliseconds < 1000)
                    return true;
            }

            return base.ReturnSuccess();
            #endregion
        }

        protected override TaskStatus Update()
        {
            #region C#
            this.timer.Update(Time.deltaTime);

            // Positive CheckTime means the foolTimeMS delay is still running, so nothing turns
            // yet.
            if (this.timer.CheckTime() > 0)
                return TaskStatus.Running;

            if (timer.CheckTime() < maxRunningTimeMS*-1)
            {

                if (isUseLastTurning)
                    accelTurn = 300;
                else
                    return TaskStatus.Success;
            }
            else
            {
                if (!this.monsterController.enableChase)
                {
                    return TaskStatus.Success;
                }

                if (this.animator != null)
                {
                    if (this.animator.GetCurrentAnimatorStateInfo(0).nameHash == global::BehaviorTree.Groggy_State || this.animator.GetCurrentAnimatorStateInfo(0).nameHash == global::BehaviorTree.Groggy2_State)
                        return TaskStatus.Success;
                }
            }
            if (monsterController.TargetController != null && monsterController.TargetController.HP.IsAlive)
            {
                float angle = this.GetTargetAngle();

                // Also requires CheckTime below -foolTimeMS; with the default 0, that holds for
                // any moment after the delay.
                if (this.isBreakWhenInAngle && Mathf.Abs(angle) <= this.angleMinimum && timer.CheckTime() < foolTimeMS * -1)
                {
                    return TaskStatus.Success;
                }

                // The angle's sign has flipped against the last turn, so the facing has swung past
                // the target and the task ends instead of turning back.
                if (!isUseLastTurning && isBreakWhenInAngle)
                    if ((angle > 0 && angleFlag < 0) || (angle < 0 && angleFlag > 0))
                        return TaskStatus.Success;

                if (angle > 0)
                {
                    if (!this.isParallel)
                    {
                        monsterController.SetCommand(Vector3.forward * monsterController.speedRightStep, Command.Run);
                        ((MonsterAnimation)monsterController.CharacterAnimation).runAniTo = new Vector2(1, 1);
                    }
                    angleFlag = 1;
                    // Above 10 degrees the speed is speedTurn plus accelTurn in degrees per second
                    // (100, or 400 after the limit); closer in, it is 2 times the angle, so 5
                    // degrees turns at 10 per second and slows near the target.
                    float speedNow = angle > 10 ? speedTurn + accelTurn : Mathf.Abs(angle) * 2;
                    monsterController.transform.Rotate(0, speedNow * Time.deltaTime, 0);
                }
                else if (angle < 0)
                {
                    if (!this.isParallel)
                    {
                        monsterController.SetCommand(Vector3.forward * monsterController.speedRightStep, Command.Run);
                        ((MonsterAnimation)monsterController.CharacterAnimation).runAniTo = new Vector2(-1, 1);
                    }
                    angleFlag = -1;
                    float speedNow = angle < -10 ? speedTurn + accelTurn : Mathf.Abs(angle) * 2;
                    monsterController.transform.Rotate(0, -speedNow * Time.deltaTime, 0);
                }

                return TaskStatus.Running;
            }
            // Reached when there is no target or it is dead; the movement command is cleared
            // before succeeding.
            monsterController.SetCommand(Vector3.zero, Command.None);

            return TaskStatus.Success;
            #endregion
        }

        #region PrivateMethod
        /// <summary>
        /// モンスター が向いている方向とプレイヤーがいる位置との間の角度を返します。
        /// </summary>
        /// <returns>モンスター が向いている方向とプレイヤーがいる位置との間の角度。</returns>
        private float GetTargetAngle()
        {
            #region C#
            Vector3 fromDirection = (monsterController.TargetController.transform.position - monsterController.transform.position).normalized;
            // Vector3.Angle is unsigned, from 0 to 180; AngleDir supplies the sign. The direction
            // keeps any height difference, so a target above or below adds to the angle.
            float resultAngle = Vector3.Angle(monsterController.transform.forward, fromDirection);

            resultAngle *= this.AngleDir(monsterController.transform.forward, fromDirection, Vector3.up);
            return resultAngle;
            #endregion
        }

        public int AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
        {
            #region C#
            // In Unity's left-handed axes, Cross(forward, targetDir) points up when the target is
            // to the right, so the result is 1 for right and -1 for left, matching a positive
            // Rotate about y.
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
                // Zero for a target straight ahead or straight behind, since both directions are
                // parallel to forward; either case yields angle 0.
                return 0;
            }
            #endregion
        }


        #endregion

        public override void OnEnd()
        {
            #region C#
            behaviorTree.IsGazing = false;
            if (!this.isParallel)
                base.OnEnd();

            //呼び出された履歴を記憶
            if (lastCalls.ContainsKey(monsterController.GetHashCode()))
            {
                // An existing stamp is replaced only when it is over 1000 ms old; for example, an
                // end at 0 ms followed by another at 600 ms keeps the 0 ms stamp.
                if (((DateTime.Now - lastCalls[monsterController.GetHashCode()])).TotalMilliseconds > 1000)
                {
                    lastCalls[monsterController.GetHashCode()] = DateTime.Now;
                }
            }
            else
                lastCalls.Add(monsterController.GetHashCode(), DateTime.Now);
            #endregion
        }


        #endregion
    }
}
