/*
 * Adds the Kuren boss's three attack states, each with ClearAll and its own At value for
 * ApplyCommand, after the base boss registrations.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;

public class BossKurenMonsterAnimation : BossAnimation
{
    public BossKurenMonsterAnimation()
    {
    }

    protected override void SetTransitionEvents()
    {
        base.SetTransitionEvents();

        states["Base Layer.Attack.Attack_01_1"].TransitionIn(new Action(ClearAll)).At(0.4f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_01_2"].TransitionIn(new Action(ClearAll)).At(0.54f, new Action(ApplyCommand));
        // Attack_01_3 schedules ApplyCommand at 0.2f, the earliest of the three.
        states["Base Layer.Attack.Attack_01_3"].TransitionIn(new Action(ClearAll)).At(0.2f, new Action(ApplyCommand));
                                            
    }
}
