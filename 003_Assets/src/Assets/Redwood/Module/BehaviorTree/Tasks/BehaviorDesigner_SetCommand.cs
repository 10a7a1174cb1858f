/*
 * Action that sends one command to the monster controller and waits for the animation to settle.
 * OnStart rebuilds the timers and, when CommandName is Stance, writes CommandValue to stanceTo.
 * FixedUpdate waits out an idle timer of 1, then sends the command once. It succeeds when the
 * motion timer of 500 is over and animator layer 0 is idle, or when maxTimeMS runs out.
 */
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}InverterIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=22")]
    [Serializable]
    public class BM_SetCommand : BM_ActionBase
    {
		public Command command = Command.None;
        public float CommandValue = 0;
        public string CommandName = "Stance";
        public int maxTimeMS = 3000;

        BehaviorTimer motionTimer = null;
        BehaviorTimer maxTimeTimer;
        BehaviorTimer idleTimer;

        public override void OnStart()
        {
            base.OnStart();
            motionTimer = null;
            maxTimeTimer = new BehaviorTimer(maxTimeMS);
            idleTimer = new BehaviorTimer(1);

            if (CommandName.Equals("Stance"))
            {
                ((LanceComradeAnimation)monsterController.CharacterAnimation).stanceTo = CommandValue;
            }
        }


        protected override TaskStatus FixedUpdate(float deltaTime)
        {
            if (motionTimer != null)
                motionTimer.Update(deltaTime);

            maxTimeTimer.Update(deltaTime);

            idleTimer.Update(deltaTime);
            if (idleTimer.CheckTime() > 0)
            {
                return TaskStatus.Running;
            }

            // A null motionTimer means the command has not been sent yet. OnStart and OnEnd clear
            // it, so each run sends the command once.
            if (motionTimer == null)
            {
                motionTimer = new BehaviorTimer(500);
                monsterController.SetCommand(UnityEngine.Vector3.zero, command);
            }
            else if (maxTimeTimer.IsOver() || (motionTimer.IsOver() && animator != null && animator.GetCurrentAnimatorStateInfo(0).nameHash == global::BehaviorTree.idle_State))
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
        public override void OnEnd()
        {
            motionTimer = null;
			base.OnEnd();
        }
        
    }
}
