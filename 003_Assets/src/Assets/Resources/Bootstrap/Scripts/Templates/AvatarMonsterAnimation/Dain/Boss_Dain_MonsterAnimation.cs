/*
 * Adds Dain-specific animator callbacks on top of the shared boss registrations from
 * BossAnimation. Each basic attack clears on entry and runs ApplyCommand at its own point, which
 * ranges from 0.2 to 0.6. The five skill states only clear on entry.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;

public class BossDainMonsterAnimation : BossAnimation
{
    public BossDainMonsterAnimation()
    {
    }

    protected override void SetTransitionEvents()
    {
        // The base call keeps the part-release, part-hold, part-hit and groggy events from
        // BossAnimation.
        base.SetTransitionEvents();

        states["Base Layer.Attack.Evade_Attack"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_01_1"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_01_2"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
        // Attack_01_3 applies its command earliest, at 0.2. Attack_02_1 is the latest, at 0.6.
        states["Base Layer.Attack.Attack_01_3"].TransitionIn(new Action(ClearAll)).At(0.2f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_02_1"].TransitionIn(new Action(ClearAll)).At(0.6f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_02_2"].TransitionIn(new Action(ClearAll)).At(0.5f, new Action(ApplyCommand));
        states["Base Layer.Attack.Attack_02_3"].TransitionIn(new Action(ClearAll)).At(0.48f, new Action(ApplyCommand));

        // The skills register no ApplyCommand point here, so these events apply nothing partway
        // through them.
        states["Base Layer.Skill1"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill2"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill3"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill4"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Skill5"].TransitionIn(new Action(ClearAll));
    }
}
