/*
 * Side-steps a monster a fixed distance to its left while it keeps facing a living target. It
 * succeeds on arrival, when overTimer runs out, when weaving is disabled, or when there is no
 * living target. On the first tick with a target, WhereToGo computes a point weavingWidth units to
 * the left of the current facing and one MoveTo is issued. Later ticks only check arrival on the
 * horizontal plane and gaze at the target.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    public class BM_MoveTo : BM_ActionBase
    {
        #region Field
        #region 公開

		public bool isGuarding;

		/// <summary>
		/// Once this many milliseconds pass after OnStart, the move counts as finished even if the
		/// point was not reached.
		/// </summary>
		public int maxTimeMS = 3000;
        #endregion
        #region 非公開

		public float weavingWidth = 1f;

		Vector3? movePoint = null;

		BehaviorTimer timer;

		BehaviorTimer overTimer;
        #endregion
        #endregion

        #region Method
        public override void OnStart()
        {
			#region C#
            base.OnStart();
			timer = new BehaviorTimer(1000);
			overTimer = new BehaviorTimer(maxTimeMS);
			movePoint = default(Vector3?);
			this.monsterController.SearchTargetController();
			#endregion
        }

        protected override TaskStatus FixedUpdate(float deltaTime)
        {
			#region C#
			this.timer.Update(deltaTime);
			this.overTimer.Update(deltaTime);
 
			if (!this.monsterController.enableWeaving)
			{
				return TaskStatus.Success;
			}

			if (this.monsterController == null)
			{
				return TaskStatus.Inactive;
			}

			if (this.monsterController.TargetController != null && this.monsterController.TargetController.HP.IsAlive)
			{
				this.monsterController.GazeTargetPlayer();

				if (movePoint != null)
				{
						// Arrival means within 0.1 units horizontally, or overTimer at or below
						// zero.
						if (this.Distance2D(movePoint.Value, this.transform.position) <= 0.1f 
                            || overTimer.CheckTime()<=0)
						{
						this.timer.Reset();
						this.movePoint = default(Vector3?);
						return TaskStatus.Success;
						}
				}

				if (movePoint == null)
				{
					var m = this.WhereToGo();
					this.movePoint = m.pos;
					// Guarding halves the speed and passes Command.Parallel in place of the
					// command from MoveInfo.
					this.monsterController.MoveTo(this.movePoint.Value, m.runAni, !this.isGuarding ? m.speed : m.speed * 0.5F, 1, false, !this.isGuarding ? m.cmd : Command.Parallel);
				}

				return TaskStatus.Running;
			}
			return TaskStatus.Success;
			#endregion 
        }

        #region PrivateMethod
		/// <summary>
		/// 指定した座標に他の人がいるか
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		bool IsThereAnyone(Vector3 pos)
		{
			return false;
		}

		/// <summary>
		/// このメソッドで、横移動する先を決める。
		/// </summary>
		/// <returns>世界空間の座標</returns>
		private MoveInfo WhereToGo()
		{
			#region C#
			Vector3 forward = monsterController.transform.forward;
			forward = forward.normalized;
			Vector3 currentPosition = this.monsterController.transform.position;
            // Uses walk speed and run animation (-1,-1); the cmd field is left unset.
            return new MoveInfo
            {
				speed=this.monsterController.speedWalk,
				runAni=new Vector2(-1,-1),
                pos = currentPosition + (Quaternion.AngleAxis(-90, Vector3.up) * forward).normalized * this.weavingWidth
            };
			#endregion
		}

		/// <summary>
		/// 高さを無視した距離を計算します。
		/// </summary>
		/// <param name="pos1"></param>
		/// <param name="pos2"></param>
		/// <returns></returns>
		private float Distance2D(Vector3 pos1, Vector3 pos2)
		{
			#region C#
			// Vector3 is a struct, so zeroing y changes only these copies, not the caller's
			// values.
			pos1.y = 0;
			pos2.y = 0;
			return Vector3.Distance(pos1, pos2);
			#endregion
		}
        #endregion

		public override void OnEnd()
		{
			#region C#
			this.movePoint = default(Vector3?);
			#endregion
		}
        #endregion
	}
}
