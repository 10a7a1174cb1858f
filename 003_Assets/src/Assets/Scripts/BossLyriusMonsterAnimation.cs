/*
 * Adds this boss's per-state animation events after the ones its base class registers. Every
 * listed attack and skill state runs ClearAll on entry. Only the attack states also call
 * ApplyCommand partway through, so they can chain into the next queued command.
 */
using UnityEngine;

public class BossLyriusMonsterAnimation : BossAnimation
{
    protected override void SetTransitionEvents()
    {
        base.SetTransitionEvents();

        // The ApplyCommand points differ per clip: 0.35, 0.3 and 0.2 for the first chain, and 0.4
        // and 0.5 for the second.
        states["Base Layer.Attack.Attack_01_1"]
            .TransitionIn(ClearAll)
            .At(0.35f, ApplyCommand);

        states["Base Layer.Attack.Attack_01_2"]
            .TransitionIn(ClearAll)
            .At(0.3f, ApplyCommand);

        states["Base Layer.Attack.Attack_01_3"]
            .TransitionIn(ClearAll)
            .At(0.2f, ApplyCommand);

        states["Base Layer.Attack.Attack_02_1"]
            .TransitionIn(ClearAll)
            .At(0.4f, ApplyCommand);

        states["Base Layer.Attack.Attack_02_2"]
            .TransitionIn(ClearAll)
            .At(0.5f, ApplyCommand);

        states["Base Layer.Skill1"]
            .TransitionIn(ClearAll);

        states["Base Layer.Skill2"]
            .TransitionIn(ClearAll);

        states["Base Layer.Skill3"]
            .TransitionIn(ClearAll);

        states["Base Layer.Skill4"]
            .TransitionIn(ClearAll);

        states["Base Layer.Skill5"]
            .TransitionIn(ClearAll);
    }
}
