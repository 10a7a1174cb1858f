/*
 * Walks a monster around its patrol points, in the order a NavegationTable hands them out, for as
 * long as no target is found. It succeeds once a target is found or when there are no patrol
 * points. The patrolTargetObjectList property rereads monsterController.patrolPoints on every
 * access and overwrites PatrolTargetObjects and IsPatrolMode, so values set on those fields are
 * replaced. OnStart builds the table and records the start position; FixedUpdate picks the next
 * point once within 0.2 units and otherwise keeps reissuing MoveTo toward the current one.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("{SkinColor}TaskGuardIcon.png")]
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	public class BM_Patrol : BM_ActionBase
	{
		#region Field

		#region 公開
		public bool IsPatrolMode;

		public bool isFollowEnd;

		public GameObject[] PatrolTargetObjects;
		#endregion
		#region 非公開

		private NavegationTable<GameObject> naviTable;
		Vector3? movePoint = null;

		private Vector3? startPoint=null;
		#endregion
		#endregion

		/// <summary>
		/// Builds a fresh list on each access, and FixedUpdate reads it several times per tick.
		/// </summary>
		private List<GameObject> patrolTargetObjectList
		{
			get {

				if (monsterController.patrolPoints!=null && monsterController.patrolPoints.Length>0) {
					this.PatrolTargetObjects = monsterController.patrolPoints;
					this.IsPatrolMode = true;
				} else {
					this.PatrolTargetObjects =null;
					this.IsPatrolMode = false;
				}

				if (this.PatrolTargetObjects == null || this.PatrolTargetObjects.Length == 0)
					return new List<GameObject> ();

				return this.PatrolTargetObjects.ToDynList<GameObject> ();
			}
		}
		public override void OnStart(){
            #region C#
			base.OnStart();
			if (patrolTargetObjectList.Count > 0)
				naviTable = new NavegationTable<GameObject> (this.patrolTargetObjectList);

			movePoint = default(Vector3?);
			
			// Kept from the first start, so later runs reuse the original position rather than
			// where the monster now stands.
			startPoint = startPoint.HasValue ? startPoint : this.transform.position;
            #endregion
		}

		protected override TaskStatus FixedUpdate(float deltaTime)
		{
			#region C#
			if (this.monsterController == null)
			{
				return TaskStatus.Inactive;
			}

			if(patrolTargetObjectList.Count==0)
                return TaskStatus.Success;

			//プレイヤーキャラクターを探す
			if (!this.monsterController.SearchTargetController())
			{
				if(this.IsPatrolMode && patrolTargetObjectList.Count>0)
   				{
					if (this.movePoint == null || this.isArrive())
					{
						//次の移動地点を決める
						var p = this.patrolTargetObjectList.Count > 0 ? naviTable.Next().transform.position : this.startPoint;

						// When the point handed back equals the current movePoint, the monster is
						// stopped instead of being sent there again.
						if (this.movePoint != p)
						{
							this.movePoint = p;
							if (!this.isArrive())
							{
								this.monsterController.MoveTo(this.movePoint.Value, new Vector2(0, 1), this.monsterController.speedWalk, 1, true, Command.None);
							}
						}
						else
							this.monsterController.Stop(true);
					}
					else
					{
								// While en route, MoveTo is reissued on every tick toward the same
								// point.
								this.monsterController.MoveTo(this.movePoint.Value, new Vector2(0, 1), this.monsterController.speedWalk,1,true,Command.None);
                    }

					return TaskStatus.Running;
				}
                else if(this.IsPatrolMode && patrolTargetObjectList.Count==0)
                {
					if (this.movePoint != null && this.isArrive())
						return TaskStatus.Success;

					if(this.movePoint == null && Vector3.Distance(this.transform.position, this.startPoint.Value) > 1)
					{
						this.movePoint = this.startPoint;
						this.monsterController.MoveTo(this.movePoint.Value, new Vector2(0, 1),this.monsterController.speedWalk / 3, 1, true, Command.None);
					}
				}
                return TaskStatus.Running;
			}
                
			// A target was found, so patrolling ends and the task succeeds.
			return TaskStatus.Success;
			#endregion
		}

		#region PrivateMethod
		/// <summary>
		/// Requires movePoint to have a value.
		/// </summary>
		private bool isArrive()
		{
			#region C#
			var point1 = new Vector3(this.transform.position.x, 0, this.transform.position.z);
			var point2 = new Vector3(this.movePoint.Value.x, 0, this.movePoint.Value.z);
			float dis = Vector3.Distance(point1, point2);

			// Horizontal only; for example, 0.15 units away counts as arrived, and 0.25 does not.
			return dis <= 0.2f ? true : false;
			#endregion
		}
		#endregion

		public override void OnEnd()
		{
			#region C#
			base.OnEnd();
			#endregion
		}
	}
}
