/*
 * Registers the Insidious boss's attack and skill callbacks on top of the base boss registrations.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;

public class BossInsidiousMonsterAnimation : BossAnimation
{
    public BossInsidiousMonsterAnimation()
    {
    }

    protected override void SetTransitionEvents()
    {
        base.SetTransitionEvents();

        // The attack states each schedule ApplyCommand at their own At value, from 0.2f for
        // Attack_1_2 up to 0.5f for Attack_2_2.
        states["Base Layer.Attack.Attack_1_1"].TransitionIn(new Action(ClearAll)).At(0.3f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_1_1_2"].TransitionIn(new Action(ClearAll)).At(0.3f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_1_2"].TransitionIn(new Action(ClearAll)).At(0.2f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_1_3"].TransitionIn(new Action(ClearAll)).At(0.3f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_2_1"].TransitionIn(new Action(ClearAll)).At(0.48f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_2_1_2"].TransitionIn(new Action(ClearAll)).At(0.3f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_2_2"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_2_3"].TransitionIn(new Action(ClearAll)).At(0.3f, new Action(ApplyCommand));

        // The skill states only get ClearAll through TransitionIn. No ApplyCommand is scheduled
        // for them here.
        states["Base Layer.Skill1"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill2"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill3"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill4"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill5"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill6"].TransitionIn(new Action(ClearAll));
    }
}
