/*
 * Drives the gauntlet weapon's player animation on top of PlayerAnimation. SetMecanim binds
 * per-state callbacks that open command windows, and player input reaches it through SetCommand,
 * which either reserves evade and guard commands or passes other input to the base. ApplyCommand
 * later turns a reserved command into curCommand, with evade direction picked in EvadeTo. Hit
 * picks a guarded or unguarded reaction state by strength and plays it on layer 0 unless an equal
 * reaction is already running. IsGuarding and IsDefensing read layer 0's current state hash
 * against the hashes cached in the fields.
 */
using UnityEngine;

public class GauntletPlayerAnimation : PlayerAnimation
{
    /// <summary>
    /// Full-path hashes, computed once per instance, are compared with the nameHash of layer 0's
    /// current state and passed to Animator.Play in Hit.
    /// </summary>
    private int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
    private int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");
    private int defense0_State = Animator.StringToHash("Defense.Defense0");
    private int defense1_State = Animator.StringToHash("Defense.Defense1");
    private int defense2_State = Animator.StringToHash("Defense.Defense2");
    private int defense3_State = Animator.StringToHash("Defense.Defense3");
    private int defense4_State = Animator.StringToHash("Defense.Defense4");

    /// <summary>
    /// Loads the gauntlet's element-specific particles after the base set. For each name in
    /// elementParticlePrefabs that is not yet registered, the path is "Particle/Gauntlet/" +
    /// element type + "/" + name. A name is skipped if already present, and so is any resource that
    /// fails to load as a GameObject.
    /// </summary>
    public override void SetParticlePrefabs()
    {
        base.SetParticlePrefabs();

        foreach (string name in elementParticlePrefabs)
        {
            if (!particlePrefabList.ContainsKey(name))
            {
                string path = "Particle/Gauntlet/" + owner.ElementType + "/" + name;
                GameObject prefab = ResourcesMgr.LoadResource(path) as GameObject;
                if (prefab != null)
                {
                    AddParticlePrefab(name, prefab);
                }
            }
        }
    }

    /// <summary>
    /// Both guards return before base.SetMecanim, so nothing, base bindings included, is registered
    /// until states exists and initMecanim is set.
    /// </summary>
    protected override void SetMecanim()
    {
        if (states == null)
        {
            return;
        }

        if (!initMecanim)
        {
            return;
        }

        // Base bindings come first and these gauntlet bindings are added on top. States using
        // OnAnimatorTransitionIn open a command window with StartCommand at 0.2 and close it with
        // EndCommand at 0.65 or 0.7. States bound to ClearAll (back step, straight, uppercut,
        // impacts, compression) register no window.
        base.SetMecanim();

        // 방어 대기.
        states["Base Layer.GuardIdle", "Base Layer.GuardRun"].Update(UpdateGuard);

        // 약 회피.
        // 정방향 약 회피.
        states["Base Layer.Evade.ForwardStep"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.65f, EndCommand);
        // 역방향 약 회피.
        states["Base Layer.Evade.BackStep"]
            .Start(SetCmdDirection)
            .TransitionIn(ClearAll);

        // 약 회피 공격.
        states["Base Layer.Attack.Evade_Attack"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);

        // 오른손 후크.
        states["Base Layer.Attack.Right_Hook"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 왼손 바디 블로우.
        states["Base Layer.Attack.Left_BodyBlow"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 오른손 스트레이트.
        states["Base Layer.Attack.Right_Straight"]
            .Start(SetCmdDirection)
            .TransitionIn(ClearAll);
        // 오른손 돌진.
        states["Base Layer.Attack.Right_InstantImpact"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 오른손 백 스핀 블로우.
        states["Base Layer.Attack.Right_BackSpinBlow"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 오른손 피니시 어퍼컷.
        states["Base Layer.Attack.Right_FinishUppercut"]
            .Start(SetCmdDirection)
            .TransitionIn(ClearAll);

        // 더블 임팩트.
        states["Base Layer.Attack.Double_Impact"]
            .Start(SetCmdDirection)
            .TransitionIn(ClearAll);
        // 오른손 임팩트.
        states["Base Layer.Attack.Right_Impact"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 왼손 임팩트.
        states["Base Layer.Attack.Left_Impact"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 왼손 컴퍼션.
        states["Base Layer.Attack.Left_Compression"]
            .Start(SetCmdDirection)
            .TransitionIn(ClearAll);
        // 왼손 숄더 차지.
        states["Base Layer.Attack.Left_ShoulderCharge"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 왼손 돌진.
        states["Base Layer.Attack.Left_InstantImpact"]
            .Start(SetCmdDirection)
            .TransitionIn(OnAnimatorTransitionIn)
            .At(0.2f, StartCommand)
            .At(0.7f, EndCommand);
        // 점프 임팩트.
        states["Base Layer.Attack.Jump_Impact"]
            .Start(SetCmdDirection)
            .TransitionIn(ClearAll);
        // 착지 임팩트.
        states["Base Layer.Attack.Ground_Impact"]
            .Start(SetCmdDirection)
            .TransitionIn(ClearAll);

        // 방어.
        states["Base Layer.Defense.Defense0"].TransitionIn(OnAnimatorTransitionIn);
        states["Base Layer.Defense.Defense1"].TransitionIn(OnAnimatorTransitionIn);
        states["Base Layer.Defense.Defense2"].TransitionIn(OnAnimatorTransitionIn);
        states["Base Layer.Defense.Defense3"].TransitionIn(OnAnimatorTransitionIn);
        states["Base Layer.Defense.Defense4"].TransitionIn(OnAnimatorTransitionIn);
    }

    /// <summary>
    /// Runs each update while in GuardIdle or GuardRun, so the owner can move while guarding. It
    /// does nothing once HP reports dead.
    /// </summary>
    private void UpdateGuard()
    {
        if (!owner.HP.IsAlive)
        {
            return;
        }

        // 이동.
        UpdateForward();

        // With no input, speed eases toward zero. Lerp with t = deltaTime * 20 at 60 fps gives t ≈
        // 0.33, so 1.0 becomes about 0.67 per frame. Once speed is 0.1 or less but not yet zero,
        // Stop() ends the movement, and both run blend vectors are reset.
        if (velocity == Vector3.zero)
        {
            if (curSpeed > 0.1f)
            {
                curSpeed = Mathf.Lerp(curSpeed, 0.0f, Time.deltaTime * 20.0f);
            }
            else if (curSpeed != 0.0f)
            {
                Stop();
            }
            runAniTo = Vector2.zero;
            curRunAni = Vector2.zero;
        }
        else
        {
            // Moving input is passed to RunTo with the guard's 0.3 and 0.3 arguments.
            RunTo(velocity, 0.3f, 0.3f);
        }
    }

    /// <summary>
    /// Dead owners ignore every command. The base runs first, then evade and guard are resolved
    /// here.
    /// </summary>
    protected override void ApplyCommand(Vector3 direction, Command cmd)
    {
        if (!owner.HP.IsAlive)
        {
            return;
        }

        base.ApplyCommand(direction, cmd);

        switch (cmd)
        {
            case Command.Evade:
                EvadeTo(direction);
                break;
            case Command.Guard:
                GuardTo(direction);
                break;
        }
    }

    private void EvadeTo(Vector3 to)
    {
        // Stamina must pass IsEnough(0.0f) or the evade is dropped.
        if (!owner.Stamina.IsEnough(0.0f))
        {
            return;
        }

        // Forward, right and the input are flattened to the ground plane and normalized so the dot
        // products below compare horizontal directions only.
        Vector3 forward = owner.transform.forward;
        forward.y = 0;
        forward.Normalize();

        Vector3 right = owner.transform.right;
        right.y = 0;
        right.Normalize();

        Vector3 target = to;
        target.y = 0;
        target.Normalize();

        // Input that is zero after flattening means an evade in place, so a back step with a zero
        // direction is chosen.
        if (target == Vector3.zero)
        {
            cmdDirection = target;

            // 제자리에서 약 회피.
            curCommand = Command.BackStep;

            return;
        }

        // With a forward range of 0.8, the strafe range is 0.2. For input straight to the right,
        // dotForward is 0 and dotRight is 1 > 0.2, so the right branch is taken. Each branch
        // stores the same flattened target; if none matched, cmdDirection would keep its earlier
        // value. A ForwardStep follows for every non-zero input.
        float dotForward = Vector3.Dot(target, forward);
        float dotRight = Vector3.Dot(target, right);

        float forwardEvadeRange = 0.8f;
        float strafeEvadeRange = 1.0f - forwardEvadeRange;

        if (dotForward > forwardEvadeRange)     // up
        {
            cmdDirection = target;
        }
        else if (dotForward < -forwardEvadeRange)   // down
        {
            cmdDirection = target;
        }
        else if (dotRight < -strafeEvadeRange) // left
        {
            cmdDirection = target;
        }
        else if (dotRight > strafeEvadeRange)  // right
        {
            cmdDirection = target;
        }

        // 약 회피.
        curCommand = Command.ForwardStep;
    }

    /// <summary>
    /// A guard request is ignored while layer 0 is blending between states; the dir argument is not
    /// read.
    /// </summary>
    private void GuardTo(Vector3 dir)
    {
        bool inTransition = animator.IsInTransition(0);
        if (inTransition)
        {
            return;
        }

        curCommand = Command.Guard;
    }

    /// <summary>
    /// Guard idle, guard run and the lightest block reaction all count as guarding.
    /// </summary>
    public override bool IsGuarding()
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

        if (state.nameHash == guardIdle_State || state.nameHash == guardRun_State || state.nameHash == defense0_State)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Evade is reserved and returns without reaching the base.
    /// </summary>
    public override void SetCommand(Vector3 vel, Command cmd)
    {
        switch (cmd)
        {
            case Command.Evade:
                ReserveCommand(vel, cmd);
                return;

            // Velocity is updated on every guard call so guarded movement follows input. The
            // command is reserved only once, when not already guarding, and the base is skipped.
            case Command.Guard:
                velocity = vel;

                if (curCommand != Command.Guard)
                {
                    ReserveCommand(vel, cmd);
                }
                return;

            // Command.None and the raw value 0 are distinct labels, and both release an active
            // guard before the base handles them.
            case Command.None:
            case 0:
                if (curCommand == Command.Guard)
                {
                    ClearCommand();
                }
                break;
        }

        base.SetCommand(vel, cmd);
    }

    /// <summary>
    /// Priority is back attack, then explode, then guarded, then unguarded. Explode and strength 2
    /// or more turn the owner to face lookat when it is non-zero.
    /// </summary>
    public override void Hit(Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack)
    {
        if (!owner.HP.IsAlive)
        {
            return;
        }

        int state = 0;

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
            // Strength 0 or less while guarding restarts Defense0 from its beginning and returns
            // early, skipping the stop below. Otherwise strength 1 maps to Defense1, 2 to
            // Defense2, 3 to 9 to Defense3, and 10 or more to Defense4. For example, guard_level 1
            // with strength 5 plays Defense3.
            if (strength <= 0)
            {
                animator.Play(defense0_State, 0, 0.0f);
                return;
            }
            else if (strength == 1)
            {
                state = defense1_State;
            }
            else if (strength == 2)
            {
                state = defense2_State;

                if (lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            }
            else if (3 <= strength && strength <= 9)
            {
                state = defense3_State;

                if (lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            }
            else
            {
                state = defense4_State;

                if (lookat != Vector3.zero)
                {
                    owner.transform.forward = lookat;
                }
            }

            // A reaction already running is not restarted.
            if (IsDefensing(state))
            {
                return;
            }
        }
        else
        {
            // Unguarded hits of strength 0 or less cause no reaction.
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

            if (IsHitting(state))
            {
                return;
            }
        }

        // A chosen reaction plays on layer 0, then movement stops and velocity is cleared so
        // UpdateGuard does not resume running.
        if (state != 0)
        {
            animator.Play(state, 0);

            Stop();
            velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Returns true only when layer 0 is already in the requested state or in Defense4. Every other
    /// branch ends in false, so a lighter block below Defense4 can replace a heavier one. Defense4
    /// cannot be replaced by a guarded hit of strength 1 or more, though strength 0 still plays
    /// Defense0 directly.
    /// </summary>
    public bool IsDefensing(int defense_state)
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

        if (state.nameHash == defense_state)
        {
            return true;
        }
        else if (state.nameHash == defense1_State)
        {
            if (defense_state == defense2_State || defense_state == defense3_State || defense_state == defense4_State)
            {
                return false;
            }
        }
        else if (state.nameHash == defense2_State)
        {
            if (defense_state == defense3_State || defense_state == defense4_State)
            {
                return false;
            }
        }
        else if (state.nameHash == defense3_State)
        {
            if (defense_state == defense4_State)
            {
                return false;
            }
        }
        else if (state.nameHash == defense4_State)
        {
            return true;
        }

        return false;
    }
}
