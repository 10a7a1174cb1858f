/*
 * Holds the animation behaviour shared by boss monsters: state hashes, entry callbacks for the
 * part and groggy states, and overrides that play those states on layer 0. Each override here, and
 * ShowBrakablePart, returns at once when owner.HP reports the boss is not alive. Hit picks one hit
 * state from its flags and strength and may turn the boss toward lookat. It then plays that state
 * and calls Stop.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using Com.Noodle;
using BMNet;
using KGFUtils;

public class BossAnimation : MonsterAnimation
{
    /// <summary>
    /// Each instance computes the hashes once with Animator.StringToHash, so the Play calls below
    /// pass ints rather than strings.
    /// </summary>
    protected int groggy_State = Animator.StringToHash("Base Layer.Groggy");
    protected int wakeUp_State = Animator.StringToHash("Base Layer.WakeUp");

    protected int partHold_State = Animator.StringToHash("Base Layer.Part_Hold");
    protected int partHit_State = Animator.StringToHash("Base Layer.Part_Hit");

    protected int headRelease_State = Animator.StringToHash("Part_Release.Head");
    protected int chestRelease_State = Animator.StringToHash("Part_Release.Chest");
    protected int tailRelease_State = Animator.StringToHash("Part_Release.Tail");

    public BossAnimation()
    {
    }

    protected override void SetTransitionEvents()
    {
        // The multi-name indexer gives the same ClearAll entry action to all three release states.
        states["Base Layer.Part_Release.Head", "Base Layer.Part_Release.Chest", "Base Layer.Part_Release.Tail"].TransitionIn(new Action(ClearAll));
        states["Base Layer.Part_Hold", "Base Layer.Part_Hit"].TransitionIn(new Action(ClearAll));

        states["Base Layer.Groggy"].TransitionIn(new Action(ClearAll));
        // Groggy_2 also triggers ShowBrakablePart at 0.2, so breakable parts show during that
        // state rather than on entry.
        states["Base Layer.Groggy_2"].TransitionIn(new Action(ClearAll)).At(0.2f, new Action(ShowBrakablePart));
    }

    public override void WakeUp()
    {
        if (!owner.HP.IsAlive) return;

        animator.Play(wakeUp_State, 0);
    }

    public override void Groggy()
    {
        if (!owner.HP.IsAlive) return;

        animator.Play(groggy_State, 0);
    }

    private void ShowBrakablePart()
    {
        if (!owner.HP.IsAlive) return;

        // When Status is null the reveal is skipped.
        if (owner.Status != null)
        {
            owner.Status.ShowBreakablePart();
        }
    }

    public override void Part_Hold()
    {
        if (!owner.HP.IsAlive) return;

        animator.Play(partHold_State, 0);
    }

    public override void Part_Hit()
    {
        if (!owner.HP.IsAlive) return;

        animator.Play(partHit_State, 0);
    }

    public override void Part_Release(BMNet.BodyParts part)
    {
        if (!owner.HP.IsAlive) return;

        // Zero means no match. A part other than Head, Chest or Tail leaves the state at 0, and
        // nothing is played.
        int state = 0;
        switch (part)
        {
            case BodyParts.Head:
                state = headRelease_State;
                break;
            case BodyParts.Chest:
                state = chestRelease_State;
                break;
            case BodyParts.Tail:
                state = tailRelease_State;
                break;
        }

        if (state != 0)
        {
            animator.Play(state, 0);
        }
    }

    public override void Hit(Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack)
    {
        if (!owner.HP.IsAlive) return;

        int state = 0;
        // A back attack wins over explode, and both win over strength. For example, back_attack
        // true with strength 3 plays backHit_State without turning the boss.
        if (back_attack)
        {
            state = backHit_State;
        }
        else if (explode)
        {
            state = explode_State;
            if (lookat != Vector3.zero)
            {
                owner.transform.forward = lookat;
            }
        }
        else
        {
            // Strength 0 or below plays nothing. Strength 1 plays hit1 without turning. Strengths
            // 2 and 3 or more also face the boss along lookat when lookat is non-zero.
            if (strength <= 0)
            {
                return;
            }
            else if (strength == 1)
            {
                state = hit1_State;
            }
            else if (strength == 2)
            {
                state = hit2_State;
                if (lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            }
            else if (strength >= 3)
            {
                state = hit3_State;
                if (lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            }
            // Only strength-based hits check IsHitting. If it reports the chosen state, the method
            // returns, but the turn above has already been applied.
            if (IsHitting(state))
            {
                return;
            }
        }

        // Stop runs only after a state has actually been played.
        if (state != 0)
        {
            animator.Play(state, 0);
            Stop();
        }
    }
}
