/*
 * Makes a monster run after the player returned by SearchPlayer until it is within stopDistance on
 * the horizontal plane. ReturnSuccess ends the task early if the animator is in the
 * mission-success state, no player is found, or chasing is disabled. Movement runs in 3000 ms
 * timer cycles: one tick arms the timer, MoveTo is called while it runs, and the timer resets
 * instead of being dropped when the monster has moved 1 unit or less since it was armed.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    public class BM_FollowPlayer : BM_ActionBase
    {
  #region Field
        #region 公開
        public float stopDistance = 5f;

        public float avoidDistance = 3f;
        #endregion
        #region 非公開

        BehaviorTimer munChickenTimer;

        Vector3 lastPosition;

        #endregion
        #endregion

        #region Method

        public override void OnStart()
        {
            #region C#
            base.OnStart();
            #endregion
        }

        /// <summary>
        /// 自分の中にあるロジックとしてプレイヤーを見つけたらリターンする。 
        /// </summary>
        /// <returns></returns>
        protected override bool ReturnSuccess()
        {
            #region C#
            if (animator != null)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).nameHash == global::BehaviorTree.misstionSuccess_State)
                    return true;
            }
            var playerController = monsterController.SearchPlayer();

            if (playerController == null || !this.monsterController.enableChase)
                return true;

            return base.ReturnSuccess();
            #endregion
        }

        /// <summary>
        /// プレイヤーの後をついてくる処理
        /// </summary>
        /// <param name="deltaTime"></param>
        /// <returns></returns>
        protected override TaskStatus FixedUpdate(float deltaTime)
        {
            #region C#
            //Monster が移動できないで待機してしまうことを防止する。
            //プレイヤーキャラクターが、隠れスキルを使ったりする時 に使用する。
            if (munChickenTimer != null)
            {

                munChickenTimer.Update(deltaTime);

                // Clears the controller's target from the point CheckTime reports 2000 or less;
                // the following below reads SearchPlayer, not TargetController.
                if (munChickenTimer.CheckTime() <= 2000f)
                {
                    monsterController.ClearTargetController();
                }
            }

            PlayerController playerController = monsterController.SearchPlayer();

            var point1 = new Vector3(monsterController.transform.position.x, 0, monsterController.transform.position.z);
            var point2 = new Vector3(playerController.transform.position.x, 0, playerController.transform.position.z);
            // Heights are ignored; for example, monster (0,5,0) and player (3,0,4) are 5 apart,
            // which is not below the default stopDistance of 5, so following continues.
            float dis = Vector3.Distance(point1, point2);

            if (dis < this.stopDistance)
                return TaskStatus.Success;

            if (munChickenTimer == null)
            {
                munChickenTimer = new BehaviorTimer(3000f);
                lastPosition = monsterController.transform.position;
            }
            else if (munChickenTimer.IsOver() && Vector3.Distance(monsterController.transform.position, lastPosition) <= 1f)
                munChickenTimer.Reset();
            else if (munChickenTimer.IsOver())
                munChickenTimer = null;
            else
                this.monsterController.MoveTo(playerController.transform.position, new Vector2(0, 1), this.monsterController.speedRun, 1, true, Command.None);

            return TaskStatus.Running;
            #endregion
        }
        #endregion
    }
}
