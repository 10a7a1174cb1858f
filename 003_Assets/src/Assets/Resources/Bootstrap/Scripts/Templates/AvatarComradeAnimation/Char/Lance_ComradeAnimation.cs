/*
 * Drives the lance comrade's animator, including a two-stance system in which a smoothed "Stance"
 * value decides whether the comrade counts as guarding. SetMecanim binds that value to the
 * "Stance" parameter, and entering Change_Stance forces it to 1. IsGuarding reads the same value
 * and the current state on layer 0. Hit turns an incoming blow into a hit or defense state based
 * on strength, guard level and direction. IsDefensing keeps a defense reaction that is already
 * playing from being restarted.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using KGFUtils;

public class LanceComradeAnimation : ComradeAnimation
{
    /// <summary>
    /// stanceTo is the target stance and curStanceTo is the smoothed value fed to the "Stance"
    /// parameter. IsGuarding only passes when curStanceTo is exactly 1f.
    /// </summary>
    public float stanceTo;
    public float curStanceTo;
    /// <summary>
    /// These are the state hashes of the four guard steps, which IsGuarding compares against the
    /// current nameHash.
    /// </summary>
    private int guard_ForwardStep_State = Animator.StringToHash ("Evade.Guard_ForwardStep");
    private int guard_BackStep_State = Animator.StringToHash ("Evade.Guard_BackStep");
    private int guard_LeftStep_State = Animator.StringToHash ("Evade.Guard_LeftStep");
    private int guard_RightStep_State = Animator.StringToHash ("Evade.Guard_RightStep");

    public LanceComradeAnimation ()
    {
    }
    
    public override void SetParticlePrefabs ()
    {
        base.SetParticlePrefabs ();
        
        // A name that is already registered is kept. A load that returns null adds nothing, and
        // the same name is tried again on the next call.
        foreach (string name in elementParticlePrefabs) {
            if (particlePrefabList.ContainsKey(name) == false) {
                string path = Util.AppendString("Particle/Lance/", owner.ElementType, "/", name);
                GameObject go = ResourcesMgr.LoadResource(path) as GameObject;
                if(go != null)
                {
                    AddParticlePrefab(name, go);
                }
            }
        }
    }

    /// <summary>
    /// The method returns before the base call, and before any binding, when states is null or
    /// initMecanim is false.
    /// </summary>
    protected override void SetMecanim ()
    {
        if (states == null) {
            return;
        }

        if (!initMecanim) {
            return;
        }
        
        base.SetMecanim ();
        
        // Each time it is evaluated, curStanceTo moves toward stanceTo by Lerp with t = deltaTime
        // * 10, and it snaps to the target once it is within 0.01. For example, going from 0 to 1
        // with deltaTime 0.02 gives t = 0.2, so the value goes 0.2, then 0.36, then 0.488, and so
        // on. The snap is what lets the exact == 1f test in IsGuarding ever succeed.
        states [new Func<float> (() => {
            if (Mathf.Abs (curStanceTo - stanceTo) < 0.01f) {
                curStanceTo = stanceTo;
            } else {
                curStanceTo = Mathf.Lerp (curStanceTo, stanceTo, Time.deltaTime * 10f);
            }
            return curStanceTo;
        })]
            = "Stance";

        // Entering Change_Stance sets both values to 1 at once and skips the smoothing.
        states ["Base Layer.Change_Stance"].TransitionIn (new Action (() => {
            stanceTo = 1f;
            curStanceTo = 1f;
        }));
    }

    /// <summary>
    /// Attacks, skills, EvadeStep and UsePortion schedule ApplyCommand at 0.3f, while Change_Stance
    /// and the directional steps use 0.5f.
    /// </summary>
    protected override void SetTransitionEvents ()
    {
        base.SetTransitionEvents ();

        states ["Base Layer.Attack.Normal_Shield_002"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Normal_Shield_003"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Normal_Pierce_004"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Normal_Pierce_005"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Normal_Pierce_001"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Normal_Shield_001"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Normal_Pierce_002"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Normal_Pierce_003"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        
        states ["Base Layer.Attack.Guard_Pierce_001"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Guard_Pierce_002"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Guard_Shield_001"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Attack.Guard_Pierce_003"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));

        states ["Base Layer.Skill1"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Skill2"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Skill3"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));

        states ["Base Layer.Change_Stance"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));

        states ["Base Layer.EvadeStep"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
        states ["Base Layer.Evade.Normal_ForwardStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Evade.Normal_BackStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Evade.Normal_LeftStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Evade.Normal_RightStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));

        states ["Base Layer.Evade.Guard_ForwardStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Evade.Guard_BackStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Evade.Guard_LeftStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));
        states ["Base Layer.Evade.Guard_RightStep"].TransitionIn (new Action (ClearAll)).At (0.5f, new Action (ApplyCommand));

        states ["Base Layer.UsePortion"].TransitionIn (new Action (ClearAll)).At (0.3f, new Action (ApplyCommand));
    }

    /// <summary>
    /// Returns true only when the stance is exactly 1f and layer 0 is in idle, run, defense0 or one
    /// of the four guard steps. Any other state, or a stance still being smoothed, returns false.
    /// </summary>
    public override bool IsGuarding ()
    {
        if (curStanceTo == 1f) {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo (0);
            if (info.nameHash == idle_State || info.nameHash == run_State || info.nameHash == defense0_State) {
                return true;
            } else if (info.nameHash == guard_ForwardStep_State || info.nameHash == guard_BackStep_State ||
                       info.nameHash == guard_LeftStep_State || info.nameHash == guard_RightStep_State) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Hit chooses its reaction in priority order: back attack, then explode, then guarded
    /// (guard_level &gt; 0), then unguarded. A dead owner gets no reaction at all. Whenever lookat
    /// is non-zero, explode and strength 2 or higher turn the owner to face it; a back attack never
    /// turns the owner.
    /// </summary>
    public override void Hit (Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack)
    {
        if (!owner.HP.IsAlive) {
            return;
        }

        // Here 0 means there is no state to play, so the final block is skipped.
        int state = 0;
        if (back_attack) {
            state = backHit_State;
        } else if (explode) {
            state = explode_State;
            if(lookat != Vector3.zero)
            {
                owner.transform.forward = lookat;
            }
        } else if (guard_level > 0) {
            if (strength <= 0) {
                // A guarded blow with strength 0 or less restarts defense0 at time 0 and returns
                // without calling Stop.
                animator.Play (defense0_State, 0, 0f);
                return ;
            } else if (strength == 1) {
                state = defense1_State;
            } else if (strength == 2) {
                state = defense2_State;
                if(lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            } else if (strength >=3 && strength <=9) {
                state = defense3_State;
                if(lookat != Vector3.zero)
                    {
                        owner.transform.forward = lookat;
                    }
            } else {
                state = defense4_State;
                if(lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            }
            
            // If the chosen defense is already covered, the method returns without playing
            // anything, although the owner may already have been turned.
            if (IsDefensing (state)) {
                return;
            }
        } else {
            // An unguarded blow with strength 0 or less has no effect. This is the only branch
            // that can leave the state at 0.
            if (strength <= 0) {
                return;
            } else if (strength == 1) {
                state = hit1_State;
            } else if (strength == 2) {
                state = hit2_State;
                if(lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            } else if (strength >= 3) {
                state = hit3_State;
                if(lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            }
            // If IsHitting returns true for the chosen state, the current hit animation is kept
            // and nothing is replayed.
            if (IsHitting (state)) {
                return;
            }
        }
        
        // The chosen state is played on layer 0, and then Stop is called.
        if (state != 0) {
            animator.Play (state, 0);
            Stop ();
        }
    }
    
    /// <summary>
    /// Returns true only when the current layer 0 state is the requested defense or is defense4.
    /// Every other case returns false, including a weaker defense playing when a stronger one is
    /// requested, and the reverse. For example, if defense1 is playing and defense3 is requested,
    /// the result is false, so Hit plays defense3.
    /// </summary>
    public override bool IsDefensing (int defense_state)
    {
        AnimatorStateInfo curInfo = animator.GetCurrentAnimatorStateInfo (0);
        
        if (curInfo.nameHash == defense_state) {
            return true;
        } else if (curInfo.nameHash == defense1_State) {
            if (defense_state == defense2_State || defense_state == defense3_State || defense_state == defense4_State) {
                return false;
            }
        } else if (curInfo.nameHash == defense2_State) {
            if (defense_state == defense3_State || defense_state == defense4_State) {
                return false;
            }
        } else if (curInfo.nameHash == defense3_State) {
            if (defense_state == defense4_State) {
                return false;
            }
        } else if (curInfo.nameHash == defense4_State) {
            return true;
        }
        return false;
    }
}
