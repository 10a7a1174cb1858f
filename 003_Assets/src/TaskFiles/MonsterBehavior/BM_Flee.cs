/*
 * Moves a monster away from a chosen target on each fixed tick until it is far enough away, a time
 * limit passes, fleeing is disabled, or the game process reaches End. The target is either the
 * player found by SearchPlayer or the controller's current target. Each tick computes a point
 * distanceRunMinimum units out along the line from the target through the monster and issues
 * MoveTo toward it, so the point shifts as both sides move. StopFlee ends the flight by
 * re-enabling the nav agent, setting its destination to the current position, and turning toward
 * the player.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    public class BM_Flee : BM_ActionBase
    {
        #region Field
        #region 公開
        public float distancePlayer = 5f;

        public float distanceRunMinimum = 4;

        public bool isGazePlayer = false;

        public bool fromFriendPlayer = false;

        /// <summary>
        /// Zero or less disables the time limit, because the timeout check requires a positive
        /// value.
        /// </summary>
        public int maxFleeTimeMS = 3000;

        public bool isRun = true;
        #endregion
        #region 非公開
        BehaviorTimer bt;

        MoveController targetController;

        #endregion
        #endregion

        #region Property

        #region Method

        public override void OnStart()
        {
            base.OnStart();
            bt = new BehaviorTimer(maxFleeTimeMS);
            monsterController.SearchTargetController();
        }

        protected override TaskStatus FixedUpdate(float deltaTime)
        {
            #region C#
            //Monster 擬人化逃げる動作?
            if (!monsterController.enableFlee || Util.GetGameManager().CurProcess == GameMgr.GameProcess.End)
                return TaskStatus.Success;

            bt.Update(deltaTime);

            //逃げる対象を設定
            targetController = fromFriendPlayer
                            ? monsterController.SearchPlayer()
                            : monsterController.TargetController;

            //逃げる対象がいない場合は、逃げようがないので ReturnSuccess();
            if (targetController == null)
            {
                // With nothing to flee from, the monster is stopped and the task succeeds.
                monsterController.Stop(true);
                return TaskStatus.Success;
            }
            float dis = Util.GetDistanceBetweenController(this.monsterController, targetController);

            //プレイヤーからある程度離れた場合は、待機状態に戻って終了
            if (maxFleeTimeMS>0 && bt.IsOver())
            {
                this.StopFlee();
                return TaskStatus.Success;
            }

            //移動後、プレイヤーから一定以上離れたら、逃げる動作終了
            //移動中に、距離から判断して条件をクリア
            if (dis < distancePlayer)
            {
                // isGazePlayer passes (0,-1) instead of (0,1) and false instead of true; isRun
                // picks run speed and 2 instead of walk speed and 1.
                this.monsterController.MoveTo(this.fleePosition,
                    isGazePlayer ? new Vector2(0, -1) : new Vector2(0, 1),
                    isRun ? monsterController.speedRun : monsterController.speedWalk,
                    isRun ? 2 : 1, isGazePlayer ? false : true, Command.None);
            }
            else
            {
                this.StopFlee();
                return TaskStatus.Success;
            }

            if(isGazePlayer)
                this.monsterController.GazeTargetPlayer();

            return TaskStatus.Running;
            #endregion
        }

        #region PrivateMethod
        private void StopFlee()
        {
            #region C#
            // The nav agent is enabled and sent to the monster's own position, which halts travel
            // toward the last flee point.
            this.monsterController.naviAgent.enabled = true;
            this.monsterController.naviAgent.SetDestination(monsterController.CachedTransform.position);
            this.monsterController.GazeTargetPlayer();
            #endregion
        }
        #endregion


        #endregion

        #region Property
        /// <summary>
        /// 逃げる Position
        /// </summary>
        private Vector3 fleePosition
        {
            get
            {
                #region C#
                // Example: monster (0,0,0) and target (3,0,4) give fleeVector (-3,0,-4),
                // normalized (-0.6,0,-0.8), times 4 gives (-2.4,0,-3.2). If the two positions
                // coincide, the normalized vector is zero and the point is the monster's own
                // position.
                Vector3 fleeVector = monsterController.transform.position - targetController.transform.position;
                Vector3 fleePosition = monsterController.transform.position + fleeVector.normalized * this.distanceRunMinimum;
                return fleePosition;
                #endregion
            }
        }
        #endregion

        public override void OnEnd()
        {
            base.OnEnd();
        }

        #endregion
    }
}
