/*
 * Adds to the base behavior tree an interrupt flag set by combat callbacks, plus state hashes
 * shared as statics. Damage, stun and groggy set a timed interrupt, while back holds, back attacks
 * and part holds set one with no end time. That untimed interrupt is cleared by the matching
 * release or end, encounter, wait start, death or Reset. Update clears a timed interrupt after its
 * end time once the Animator found by Init is in transition or in Idle, Run or Wait on layer 0.
 */
using UnityEngine;

public class BehaviorTree : BehaviorDesigner.Runtime.BehaviorTree
{
    /// <summary>
    /// Hashed once at class load, so checks compare ints instead of hashing state names each frame.
    /// </summary>
    public static int idle_State = Animator.StringToHash("Base Layer.Idle");
    public static int run_State = Animator.StringToHash("Base Layer.Run");
    public static int wait_State = Animator.StringToHash("Base Layer.Wait");
    public static int hit1_State = Animator.StringToHash("Hit.Hit1");
    public static int hit2_State = Animator.StringToHash("Hit.Hit2");
    public static int hit3_State = Animator.StringToHash("Hit.Hit3");
    public static int stunHash_state = Animator.StringToHash("Base Layer.Stun");
    public static int usePortion_State = Animator.StringToHash("Base Layer.UsePortion");
    public static int guard_state = Animator.StringToHash("Base Layer.GuardIdle");
    public static int skill1_state = Animator.StringToHash("Base Layer.Skill1");
    public static int skill2_state = Animator.StringToHash("Base Layer.Skill2");
    public static int skill3_state = Animator.StringToHash("Base Layer.Skill3");
    public static int skill4_state = Animator.StringToHash("Base Layer.Skill4");
    public static int skill5_state = Animator.StringToHash("Base Layer.Skill5");
    public static int skill6_state = Animator.StringToHash("Base Layer.Skill6");
    public static int Groggy_State = Animator.StringToHash("Base Layer.Groggy");
    public static int Groggy2_State = Animator.StringToHash("Base Layer.Groggy_2");
    public static int misstionSuccess_State = Animator.StringToHash("Base Layer.Mission_Success");

    public bool IsPaused;
    public bool IsGazing;
    public event System.Action<object> OnBehaviorRest;

    private Animator animator;
    private bool interrupted;
    private float interruptEnd;

    public bool IsInturrupted { get { return interrupted; } }

    public void Init()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void Reset()
    {
        IsPaused = false;
        IsGazing = false;
        interrupted = false;
        // Listeners receive this tree as the sender after the flags are cleared.
        if (OnBehaviorRest != null) OnBehaviorRest(this);
    }

    public void pauseBehavior(bool pause)
    {
        DisableBehavior(pause);
    }

    public void resumeBehavior(bool restart)
    {
        IsPaused = false;
        EnableBehavior();
    }

    void Update()
    {
        // float.MaxValue never passes the time test, so such an interrupt waits for an explicit
        // clear.
        if (!interrupted || Time.time < interruptEnd) return;
        // No Animator, or a transition in progress, skips the state test. Example: OnStun(2) at
        // 5.0 ends at 7.0; at 7.1, still in Base Layer.Stun, it stays set until layer 0 reaches
        // Idle, Run or Wait.
        if (animator != null && !animator.IsInTransition(0))
        {
            int state = animator.GetCurrentAnimatorStateInfo(0).nameHash;
            if (state != idle_State && state != run_State && state != wait_State) return;
        }
        interrupted = false;
    }

    void Interrupt(float hold_time)
    {
        interrupted = true;
        // MaxValue is kept as is rather than added to Time.time.
        interruptEnd = hold_time == float.MaxValue ? float.MaxValue : Time.time + hold_time;
    }

    void EndInterrupt()
    {
        interrupted = false;
    }

    public void OnDamage(Affect_Damage affect) { Interrupt(0.3f); }
    public void OnStun(float hold_time) { Interrupt(hold_time); }
    public void OnGroggy(float hold_time) { Interrupt(hold_time); }
    public void OnEncounter() { EndInterrupt(); }
    public void OnWaitStart() { EndInterrupt(); }
    public void OnBack_Hold() { Interrupt(float.MaxValue); }
    public void OnBack_Release() { EndInterrupt(); }
    public void OnBack_Attack() { Interrupt(float.MaxValue); }
    public void OnBack_EndAttack() { EndInterrupt(); }
    public void OnPart_Hold() { Interrupt(float.MaxValue); }
    public void OnPart_Release() { EndInterrupt(); }

    public void OnDie(Affect_Damage affect)
    {
        interrupted = false;
        DisableBehavior(false);
    }
}
