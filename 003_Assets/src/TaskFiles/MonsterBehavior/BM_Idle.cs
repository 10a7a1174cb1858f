/*
 * Waits a set time and then succeeds, reusing one timer across runs. On the first run, or when
 * restarted within waitTimeMS of its last end, it waits the full waitTimeMS; when started later
 * than that, the wait is 1 ms.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
	/// <summary>
	/// Waits for a specified amount of time before ending.
	/// </summary>
	[TaskIcon("{SkinColor}WaitIcon.png")]
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	public class BM_Idle : BM_ActionBase
	{
		#region Field
		#region 公開
		public float waitTimeMS = 500;
		#endregion
		#region 非公開
		private BehaviorTimer tm;

		/// <summary>
		/// Time of the last OnEnd; it starts as the construction time.
		/// </summary>
		private DateTime tm_wait = DateTime.Now;

		bool isPaused = false;
		#endregion
		#endregion

		public override void OnStart()
		{
			#region C#
			isCancelableByPauseBehavior = false;
			//連続して呼び出された場合。
			if(tm!=null){
				// Example with waitTimeMS 500: a restart 800 ms after the last end waits 1 ms, and
				// a restart 300 ms after waits 500 ms. elapse is zeroed in both cases.
				if ((DateTime.Now - tm_wait).TotalMilliseconds > waitTimeMS) {
					tm.MilliSeconds = 1;
					tm.elapse = 0;
				} else {
					tm.MilliSeconds = waitTimeMS;
					tm.elapse = 0;
				}
			}else{
				tm = new BehaviorTimer (waitTimeMS);
			}
			#endregion
		}

		public override void OnPause(bool paused)
		{
		}

		protected override TaskStatus Update()
		{
		#region C#
			tm.Update (Time.deltaTime);
			if (tm.IsOver ())
				return TaskStatus.Success;
			else {
				return TaskStatus.Running;
			}
		#endregion
        }
		/// <summary>
		/// tm is created only in OnStart, so this depends on OnStart having run.
		/// </summary>
		public override void OnReset(){
			#region C#
			tm.Reset();
			#endregion
		}

		public override void OnEnd(){
			#region C#
			this.tm_wait = DateTime.Now;
			#endregion 
		}
	}
}
