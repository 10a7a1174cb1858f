/*
 * Waits waitTimeMS milliseconds of frame time and then succeeds. OnStart creates the timer, and
 * Update advances it by Time.deltaTime until CheckTime reaches zero or below.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskIcon("{SkinColor}WaitIcon.png")]
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	public class BM_Debug : BM_ActionBase
	{
		#region Field
		#region ‘¼Œ
		private BehaviorTimer tm;

		public float waitTimeMS = 1000;
		#endregion
		#endregion

		public override void OnStart ()
		{
			#region C#
			tm = new BehaviorTimer (waitTimeMS);
			#endregion
		}

		protected override TaskStatus Update ()
		{
			#region C#
				tm.Update (Time.deltaTime);
				if(tm.CheckTime () <= 0)
					return TaskStatus.Success;
				else
					return TaskStatus.Running;
			#endregion
		}
		public override  void  OnPause (bool paused)
		{
		}
		/// <summary>
		/// tm is created only in OnStart, so OnReset depends on OnStart having run first.
		/// </summary>
		public override void OnReset(){
			#region C#
			tm.Reset();
			#endregion
		}
		public override void OnEnd(){}
	}
}
