/*
 * Drives a comrade unit's Animator on layer 0. It registers transition callbacks for the attack,
 * evade and defense states, and answers state queries such as guarding, untouchable and knockdown
 * by comparing the current state's hash. When a blow lands, Hit picks a hit or defense reaction
 * from the attack flags, guard level and strength. It then asks IsDefensing or IsHitting whether
 * the reaction already playing should stand, and only if not does it call Play and then Stop.
 */
using UnityEngine;

public class ComradeAnimation : MonsterAnimation
{
    protected int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
    protected int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");
    protected int defense0_State = Animator.StringToHash("Defense.Defense0");
    protected int defense1_State = Animator.StringToHash("Defense.Defense1");
    protected int defense2_State = Animator.StringToHash("Defense.Defense2");
    protected int defense3_State = Animator.StringToHash("Defense.Defense3");
    protected int defense4_State = Animator.StringToHash("Defense.Defense4");

    public string[] elementParticlePrefabs;

    public override bool IsGuarding()
    {
        // Only layer 0 is checked, and Defense0 counts as guarding while the stronger defense
        // reactions do not.
        AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);
        if (asi.nameHash == guardIdle_State ||
            asi.nameHash == guardRun_State ||
            asi.nameHash == defense0_State)
        {
            return true;
        }
        return false;
    }

    protected override void SetTransitionEvents()
    {
        states["Base Layer.Part_Attack"].TransitionIn(ClearAll);
        // Evade_Attack also registers ApplyCommand at the 0.5 mark, after clearing on entry.
        states["Base Layer.Attack.Evade_Attack"].TransitionIn(ClearAll).At(0.5f, ApplyCommand);

        states["Base Layer.Defense.Defense0", "Base Layer.Defense.Defense1", "Base Layer.Defense.Defense2", "Base Layer.Defense.Defense3", "Base Layer.Defense.Defense4"]
            .TransitionIn(ClearAll);
    }

    public override bool IsUntouchable()
    {
        AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);
        // The back-attack state makes the comrade untouchable on top of whatever the base class
        // reports.
        if (asi.nameHash == backAttack_State)
        {
            return true;
        }

        return base.IsUntouchable();
    }

    public override bool IsKnockdown()
    {
        AnimatorStateInfo asi = animator.GetCurrentAnimatorStateInfo(0);
        // Hit3, the strongest unguarded reaction, also counts as a knockdown.
        if (asi.nameHash == hit3_State)
        {
            return true;
        }

        return base.IsKnockdown();
    }

    public override void Hit(Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack)
    {
        // A dead owner gets no reaction at all.
        if (!owner.HP.IsAlive) return;
        int state = 0;
        // The flags are taken in priority order: back attack, then explosion, then guard, then a
        // plain hit.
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
        else if (guard_level > 0)
        {
            // A zero-strength blow on a guarding comrade restarts Defense0 from its start and
            // skips both the interruption check and Stop.
            if (strength <= 0)
            {
                animator.Play(defense0_State, 0, 0);
                return;
            }
            else if (strength == 1) state = defense1_State;
            else if (strength == 2)
            {
                state = defense2_State;
                // From strength 2 up, the owner also turns to face lookat, unless lookat is zero.
                if (lookat != Vector3.zero)
                    owner.transform.forward = lookat;
            }
            else if (strength >= 3)
            {
                state = defense3_State;
                if (lookat != Vector3.zero)
                    owner.transform.forward = lookat;
            }

            //当前动作不可中断
            if (IsDefensing(state))
            {
                return;
            }
        }
        else
        {
            // An unguarded blow with no strength causes no reaction.
            if (strength <= 0)
            {
                return;
            }
            else if (strength == 1) state = hit1_State;
            else if (strength == 2)
            {
                state = hit2_State;
                if (lookat != Vector3.zero)
                    owner.transform.forward = lookat;
            }
            else if (strength >= 3)
            {
                state = hit3_State;
                if (lookat != Vector3.zero)
                    owner.transform.forward = lookat;
            }

            //当前动作不可中断
            if (IsHitting(state))
            {
                return;
            }
        }

        if (state != 0)
        {
            // Stop runs only after a new reaction has been played.
            animator.Play(state, 0);
            Stop();
        }

        return;
    }

    public virtual bool IsDefensing(int defense_state)
    {
        var asi = animator.GetCurrentAnimatorStateInfo(0);

        // Returning true keeps the current reaction, so a repeat of the same defense state is not
        // restarted.
        if (asi.nameHash == defense_state)
        {
            return true;
        }

        // Moving up to a stronger defense is allowed. For example, in Defense1 a strength-3 blow
        // asks for Defense3, this returns false, and Defense3 plays.
        if (asi.nameHash == defense1_State)
        {
            if (defense_state == defense2_State ||
                defense_state == defense3_State)
            {
                return false;
            }
        }
        else if (asi.nameHash == defense2_State)
        {
            if (defense_state == defense3_State)
            {
                return false;
            }
        }
        else if (asi.nameHash == defense3_State)
        {
            // No incoming defense reaction cuts Defense3 short.
            return true;
        }

        // Every other case lets the new state play, including a weaker reaction such as Defense1
        // while Defense2 is running.
        return false;
    }
}
