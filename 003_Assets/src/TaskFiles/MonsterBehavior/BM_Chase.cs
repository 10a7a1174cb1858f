/*
 * Moves a monster toward its current target on each fixed tick until it is close enough, too far
 * away, past a time limit, or chasing is disabled. OnStart stops the monster, starts the overall
 * limit timer and searches for a target. The ReturnSuccess and ReturnRunning overrides decide when
 * the task ends or keeps going, and FixedUpdate drives the movement. FixedUpdate works in cycles
 * of a 3000 ms timer: it arms the timer, moves while it runs, then resets or drops it depending on
 * whether the monster has stayed in place, and clears the target partway through each cycle.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    public class BM_Chase : BM_ActionBase
    {
        #region Field
        #region 公開
        public float stopDistance = 2.5f;

        public bool isRun = false;
        
        /// <summary>
        /// Overall chase limit; ReturnSuccess ends the task once maxTimeTimer, advanced only in
        /// FixedUpdate, is over.
        /// </summary>
        public int maxTimeLimitMS = 10000;
        #endregion
        #region 非公開

        /// <summary>
        /// Null means no cycle is armed; the next FixedUpdate creates it and records lastPosition
        /// on that tick instead of moving.
        /// </summary>
        BehaviorTimer munChickenTimer;

        BehaviorTimer maxTimeTimer;

        /// <summary>
        /// Set only when munChickenTimer is created; Reset does not refresh it.
        /// </summary>
        Vector3 lastPosition;

        #endregion
        #endregion

        #region Property
        private float speedRun
        {
            get
            {
                #region C#
                // Halves the controller's run speed only when the animation is a
                // LanceComradeAnimation whose curStanceTo is exactly 1f; FixedUpdate passes
                // monsterController.speedRun directly rather than this value.
                if (monsterController.CharacterAnimation as LanceComradeAnimation != null &&
                    (monsterController.CharacterAnimation as LanceComradeAnimation).curStanceTo == 1f)
                {
                    return monsterController.speedRun * 0.5f;
                }

                return monsterController.speedRun;
                #endregion
            }
        }
        #endregion

        #region Method
        #region Override
        public override void OnStart()
        {
            #region C#
            base.OnStart();
            // Stops the monster, clears any previous cycle and creates a fresh limit timer, so
            // each run of the task starts from rest with the full maxTimeLimitMS.
            monsterController.Stop(true);
            munChickenTimer = null;
            maxTimeTimer = new BehaviorTimer(maxTimeLimitMS);
            monsterController.SearchTargetController();
            #endregion
        }

        protected override bool ReturnSuccess()
        {
            #region C#
            //タイムリミット
            if (maxTimeTimer.IsOver())
                return true;
            
            if (!monsterController.enableChase)
                return true;

            if (!monsterController.SearchTargetController())
                return true;

            // Heights are dropped, so only horizontal distance counts; for example, monster
            // (0,3,0) and target (2,0,0) give 2, which is below the default stopDistance of 2.5
            // and ends the chase.
            Vector3 point1 = new Vector3(monsterController.transform.position.x, 0, monsterController.transform.position.z);
            Vector3 point2 = new Vector3(monsterController.TargetController.transform.position.x, 0, monsterController.TargetController.transform.position.z);
            float dis = Vector3.Distance(point1, point2);

            if (dis < stopDistance)
                return true;
            
            // A target beyond DetectDistance is dropped as well as ending the task, so the next
            // search starts without it.
            if (dis > monsterController.DetectDistance){
                monsterController.ClearTargetController();
                return true;
            }
            return base.ReturnSuccess();
           #endregion 
        }

        protected override bool ReturnRunning()
        {
            //戦闘上スキップできない待機中でも、このタスクを継続しちゃう
            if (animator != null)
            {
                // Any layer-0 animator state other than wait, idle or run keeps the task running,
                // so attacks or other animations are not cut off by the checks in ReturnSuccess.
                if (animator.GetCurrentAnimatorStateInfo(0).nameHash != global::BehaviorTree.wait_State
                    && animator.GetCurrentAnimatorStateInfo(0).nameHash != global::BehaviorTree.idle_State
                    && animator.GetCurrentAnimatorStateInfo(0).nameHash != global::BehaviorTree.run_State)
                        return true;
            }
            return base.ReturnRunning();
        }

        protected override TaskStatus FixedUpdate(float deltaTime) { 

            #region C#
            maxTimeTimer.Update(deltaTime);

            //Monster が移動できないで待機してしまうことを防止する。
            //プレイヤーキャラクターが、隠れスキルを使ったりする時 に使用する。
            if(munChickenTimer!=null){
                
                munChickenTimer.Update(deltaTime);
                
                // From the point CheckTime reports 2000 or less, the target is cleared on every
                // tick, so the SearchTargetController call that follows decides afresh whether a
                // target exists.
                if(munChickenTimer.CheckTime()<= 2000f){
                    monsterController.ClearTargetController();
                }
            }
            
            if(!monsterController.SearchTargetController()){
                //基本的にタスクがtrueを返さないように記述すること。
                return TaskStatus.Success;
            }
            
            if (munChickenTimer == null)
            {
                munChickenTimer = new BehaviorTimer(3000f);
                lastPosition = monsterController.transform.position;
            }
            else if (munChickenTimer.IsOver() && Vector3.Distance(monsterController.transform.position,lastPosition) <= 0.1f)
            {
                munChickenTimer.Reset();
            }
            else if (munChickenTimer.IsOver())
            {
                munChickenTimer = null;
            }
            else
                this.monsterController.MoveTo(monsterController.TargetController.transform.position,
                    new Vector2(0, 1), this.monsterController.speedRun + (isRun ? 0.5f : 0), 1, true, Command.None);
            
            return TaskStatus.Running;
            #endregion 
              
        }

        public override void OnEnd()
        {
            #region C#
            // Drops the cycle timer so a later run arms a new one.
            this.munChickenTimer = null;
            base.OnEnd();
            #endregion 
        }
        #endregion
        #endregion


    }
}
