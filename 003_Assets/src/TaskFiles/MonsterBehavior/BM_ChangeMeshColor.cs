/*
 * Behavior tree action that tints a monster's body meshes and then waits. On start it may send an
 * animation command to the monster controller, colors every SkinnedMeshRenderer and MeshRenderer
 * on the listed transforms, and creates a timer from waitMS. Each tick advances that timer and
 * keeps the task Running until CheckTime reaches zero or more, then returns Success.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Linq;

namespace BehaviorDesigner.Runtime.Tasks
{
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
	public class BM_ChangeMeshColor : BM_ActionBase
	{		
		#region Field
        #region 公開
        /// <summary>
        /// Null slots are filtered out before tinting, so unused default entries are harmless.
        /// </summary>
        public Transform[] bodies = new Transform[5];

        public Color color;

        public Command animationCommand = Command.None;

        public float waitMS = 2000;
        #endregion
        #region 非公開

        private BehaviorTimer tm;
		#endregion
		#endregion

		public override void OnStart()
		{
			base.OnStart();
			if (animationCommand != Command.None) {
                #region C#
                monsterController.SetCommand(Vector3.zero, animationCommand);
                #endregion
            }
            // A new timer is made on every start, so a rerun of the task waits again from zero.
            tm = new BehaviorTimer(waitMS);
            #region C#
            #region ToList
            bodies
                .ToList()
                .FindAll((x) => { return x != null; })
                .ToList()
                .ForEach((tf) => {
                    // Reading material gives this renderer its own material instance, so shared
                    // materials on other objects keep their color.
                    SkinnedMeshRenderer m = tf.GetComponent<SkinnedMeshRenderer>();
                    if (m != null)
                        m.material.color = color;
                }); 
            #endregion
            #region ToList
            bodies
                .ToList()
                .FindAll((x) => { return x != null; })
                .ToList()
                .ForEach((tf) => {
                    MeshRenderer m = tf.GetComponent<MeshRenderer>();
                    if (m != null)
                        m.material.color = color;
                }); 
            #endregion
            #endregion
		}
		public override void OnReset(){ }
		protected override TaskStatus Update()
		{
            #region C#
            tm.Update(Time.deltaTime);
                if(tm.CheckTime() >= 0)
                    return TaskStatus.Success;
                else{
                    return TaskStatus.Running;
                }
                #endregion
		}

		public override void OnEnd()
		{
		}
	}
}
