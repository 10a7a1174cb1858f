/*
 * Registers the Aker boss's six attack states, each with its own At value for ApplyCommand, and
 * its five skill states, after the base boss registrations.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;

public class BossAkerMonsterAnimation : BossAnimation
{
    public BossAkerMonsterAnimation()
    {
    }

    protected override void SetTransitionEvents()
    {
        base.SetTransitionEvents();

        // The At values here range from 0.18f for Attack_01_1 to 0.48f for Attack_02_2.
        states["Base Layer.Attack.Attack_01_1"].TransitionIn(new Action(ClearAll)).At(0.18f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_01_2"].TransitionIn(new Action(ClearAll)).At(0.23f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_01_3"].TransitionIn(new Action(ClearAll)).At(0.4f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_02_1"].TransitionIn(new Action(ClearAll)).At(0.31f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_02_2"].TransitionIn(new Action(ClearAll)).At(0.48f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_02_3"].TransitionIn(new Action(ClearAll)).At(0.4f, new Action(ApplyCommand));
                                      
        // Skill1 to Skill5 get only ClearAll through TransitionIn, with no ApplyCommand scheduled
        // here.
        states["Base Layer.Skill1"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill2"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill3"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill4"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill5"].TransitionIn(new Action(ClearAll));
    }
}
