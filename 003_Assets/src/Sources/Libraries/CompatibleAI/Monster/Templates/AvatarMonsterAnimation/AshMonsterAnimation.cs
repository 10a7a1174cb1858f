/*
 * Registers animator callbacks for the Ash monster's seven attack states and four skill states.
 * Every attack clears on entry and runs ApplyCommand at 0.4 for the first two and 0.5 for the
 * rest. The skills only clear on entry.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;

public class AshMonsterAnimation : MonsterAnimation
{
    public AshMonsterAnimation()
    {
    }
	
	/// <summary>
	/// There is no base call, so the events that MonsterAnimation.SetTransitionEvents registers are
	/// not added for this type.
	/// </summary>
	protected override void SetTransitionEvents ()
	{
		//AshMonster	
		states["Base Layer.Attack.Attack_1_1"].TransitionIn (new Action (ClearAll)).At (0.4f, new Action (ApplyCommand));
		states["Base Layer.Attack.Attack_1_2"].TransitionIn(new Action(ClearAll)).At(0.4f, new Action(ApplyCommand));
		states["Base Layer.Attack.Attack_1_3"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
		states["Base Layer.Attack.Attack_1_4"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
		states["Base Layer.Attack.Attack_2_1"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_2_2"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_2_3"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));

        // The skill states get no ApplyCommand point from this method.
        states["Base Layer.Skill1"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill2"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill3"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill4"].TransitionIn(new Action(ClearAll));
	}
}
