/*
 * Drives the player's movement and command handling on top of CharacterAnimation. SetCommand
 * stores the move velocity on every call and passes any command other than None or Run to
 * ReserveCommand, which keeps one pending command while the command window is open or the animator
 * is in Idle or Run. UpdateNeutral runs from the Idle/Run state update, or from Update when there
 * is no state table. It steers and moves the owner, reopens the window and flushes any reserved
 * command through EndCommand into ApplyCommand. Entering Skill1 or UsePortion runs ClearAll, and
 * curSpeed and curRunAni feed the Speed and RunAniX/RunAniY animator parameters.
 */
using UnityEngine;

// base of the weapon animations of the player: input is reserved and applied when the motion opens a command window
public class PlayerAnimation : CharacterAnimation
{
	/// <summary>
	/// Holds one pending command with its input direction; only one is kept, so a later reservation
	/// overwrites an earlier one.
	/// </summary>
	public class ReservedCommand
	{
		public Vector3 direction;
		/// <summary>
		/// None counts as no pending command: EndCommand and UpdateNeutral skip a reservation that
		/// holds None.
		/// </summary>
		public Command command = Command.None;
	}

	public string[] elementParticlePrefabs = new string[0];

	[HideInInspector]
	public Vector2 runAniTo = Vector2.zero;

	protected Vector2 curRunAni = Vector2.zero;
	protected float curSpeed;
	protected Vector3 velocity = Vector3.zero;
	protected Vector3 cmdDirection = Vector3.zero;
	protected ReservedCommand reservedCmd = null;
	/// <summary>
	/// Starts open so input is accepted before any motion has run. StartCommand opens it, and
	/// EndCommand, ClearAll and OnAnimatorTransitionIn close it.
	/// </summary>
	protected bool commandWindow = true;

	protected int skill1_State = Animator.StringToHash("Base Layer.Skill1");
	protected int usePortion_State = Animator.StringToHash("Base Layer.UsePortion");

	protected override void SetMecanim()
	{
		if (states == null)
			return;
		if (!initMecanim)
			return;

		base.SetMecanim();

		// Each frame the blend parameters ease toward runAniTo at rate deltaTime*5. At 30 fps that
		// closes about a sixth of the remaining gap per frame.
		states[() => curSpeed] = "Speed";
		states[() => {
			curRunAni.x = Mathf.Lerp(curRunAni.x, runAniTo.x, Time.deltaTime * 5);
			return curRunAni.x;
		}] = "RunAniX";
		states[() => {
			curRunAni.y = Mathf.Lerp(curRunAni.y, runAniTo.y, Time.deltaTime * 5);
			return curRunAni.y;
		}] = "RunAniY";

		states["Base Layer.Idle", "Base Layer.Run"].Update(UpdateNeutral);
		states["Base Layer.Skill1", "Base Layer.UsePortion"].TransitionIn(ClearAll);
	}

	public override void Reset()
	{
		curSpeed = 0;
		velocity = Vector3.zero;
		runAniTo = Vector2.zero;
		curRunAni = Vector2.zero;
		base.Reset();
	}

	protected override void Update()
	{
		base.Update();

		// A dead, ownerless or paused character neither moves nor flushes commands here.
		if (owner == null || !owner.HP.IsAlive || IsPause())
			return;

		// without a Mecanim state machine the neutral update runs from here
		if (states == null && IsNeutral())
			UpdateNeutral();
	}

	#region Commands
	public override void SetCommand(Vector3 vel, Command cmd)
	{
		velocity = vel;

		// None and Run only update velocity, which UpdateNeutral turns into movement; every other
		// command is queued.
		switch (cmd)
		{
			case Command.None:
			case Command.Run:
				break;
			default:
				ReserveCommand(vel, cmd);
				break;
		}
	}

	public void ReserveCommand(Vector3 direction, Command cmd)
	{
		// Input is dropped only when the window is closed and the animator is outside Idle/Run or
		// mid-transition, so presses during that part of a motion are lost.
		if (!commandWindow && !IsNeutral())
			return;

		if (reservedCmd == null)
			reservedCmd = new ReservedCommand();
		reservedCmd.direction = direction;
		reservedCmd.command = cmd;
	}

	public void ClearCommand()
	{
		curCommand = Command.None;
		reservedCmd = null;
	}

	// the motion accepts the next command from here
	protected void StartCommand()
	{
		commandWindow = true;
	}

	// the motion ends its window: the reserved command is played
	protected void EndCommand()
	{
		commandWindow = false;

		if (reservedCmd != null && reservedCmd.command != Command.None)
		{
			// The reservation is copied and nulled before it is applied, so the same command
			// cannot be applied twice if EndCommand runs again.
			ReservedCommand cmd = reservedCmd;
			reservedCmd = null;
			ApplyCommand(cmd.direction, cmd.command);
		}
	}

	protected virtual void ApplyCommand(Vector3 direction, Command cmd)
	{
		cmdDirection = direction;
		// The direction is flattened to the ground plane and normalized. A straight-up or zero
		// direction leaves cmdDirection at zero, so SetCmdDirection will not turn the owner.
		cmdDirection.y = 0;
		cmdDirection.Normalize();

		switch (cmd)
		{
			case Command.Attack:
				curCommand = Command.Attack;
				break;
			case Command.Skill1:
			case Command.Skill2:
				// Both skill commands go through SkillTo, which plays Skill1 and starts the Skill1
				// cooldown.
				SkillTo(direction);
				break;
			case Command.UsePortion:
				// A potion only plays from Idle/Run, restarts the UsePortion state from its
				// beginning, and passes 30 to the HUD's UsePortion cooldown when a HUD exists.
				if (IsNeutral())
				{
					curCommand = Command.UsePortion;
					animator.Play(usePortion_State, 0, 0.0f);
					if (PlayerHUD.Instance != null)
						PlayerHUD.Instance.PlayCooltime(Command.UsePortion, 30f);
				}
				break;
			case Command.BackAttack1:
			case Command.BackAttack2:
				// A back attack needs the neutral state and a successful TryBackAttack on the
				// owner.
				if (IsNeutral() && owner.TryBackAttack())
					Back_Attack();
				break;
		}
	}

	protected virtual void SkillTo(Vector3 dir)
	{
		if (!owner.HP.IsAlive || !IsNeutral())
			return;
		// Re-entry is blocked while Skill1 already plays, and IsEnough(0) requires stamina
		// strictly above zero.
		if (IsState(skill1_State))
			return;
		if (!owner.Stamina.IsEnough(0))
			return;

		animator.Play(skill1_State, 0, 0.0f);
		owner.StartSkillCoolTime(Command.Skill1);
	}

	public override void ClearAll()
	{
		base.ClearAll();
		reservedCmd = null;
		commandWindow = false;
	}

	protected void OnAnimatorTransitionIn()
	{
		// Any entered transition cancels the current command and closes the window until
		// UpdateNeutral reopens it.
		curCommand = Command.None;
		commandWindow = false;
	}

	protected void SetCmdDirection()
	{
		if (cmdDirection != Vector3.zero && owner != null)
			owner.transform.forward = cmdDirection;
	}
	#endregion

	#region Move
	public bool IsNeutral()
	{
		if (animator == null)
			return false;
		// A character mid-transition counts as busy, even when it is blending into Idle or Run.
		if (animator.IsInTransition(0))
			return false;

		int state = animator.GetCurrentAnimatorStateInfo(0).nameHash;
		return state == idle_State || state == run_State;
	}

	protected virtual void UpdateNeutral()
	{
		// An Attack or UsePortion left in curCommand holds the character still until ClearCommand
		// or OnAnimatorTransitionIn resets it.
		if (curCommand != Command.None)
			return;
		if (!IsNeutral())
			return;

		UpdateForward();

		if (velocity == Vector3.zero)
		{
			// Speed eases down at rate deltaTime*20 and snaps to Stop once it is at or below 0.1,
			// while the blend parameters reset at once.
			if (curSpeed > 0.1f)
				curSpeed = Mathf.Lerp(curSpeed, 0f, Time.deltaTime * 20f);
			else
				Stop();

			runAniTo = Vector2.zero;
			curRunAni = Vector2.zero;
		}
		else
		{
			RunTo(velocity, 1f, 1f);
		}

		// Back in neutral, the window reopens, and a command reserved during the previous motion
		// is applied at once.
		StartCommand();

		if (reservedCmd != null && reservedCmd.command != Command.None)
			EndCommand();
	}

	// turns the character toward the move input
	protected void UpdateForward()
	{
		if (velocity == Vector3.zero || owner == null)
			return;

		Vector3 dir = velocity;
		dir.y = 0;
		if (dir == Vector3.zero)
			return;

		owner.transform.forward = Vector3.Slerp(owner.transform.forward, dir.normalized, Time.deltaTime * 10f);
	}

	// speed: animation speed (0..1), move: part of the owner's move speed
	protected void RunTo(Vector3 vel, float speed, float move)
	{
		// Speed eases toward speed times the input magnitude clamped to 1. For example, a half
		// tilt with magnitude 0.5 aims at 0.5.
		curSpeed = Mathf.Lerp(curSpeed, speed * Mathf.Clamp01(vel.magnitude), Time.deltaTime * 10f);

		// The input is expressed in the owner's local frame: straight ahead gives (0,1) and
		// straight right gives (1,0) for RunAniX/RunAniY.
		Vector3 local = owner.transform.InverseTransformDirection(vel.normalized);
		runAniTo = new Vector2(local.x, local.z);

		// Movement ignores the input magnitude, so any nonzero input moves at moveSpeed times
		// move.
		owner.Move(vel.normalized * owner.moveSpeed * move);
	}

	public override void Stop()
	{
		curSpeed = 0;
		runAniTo = Vector2.zero;
		base.Stop();
	}

	// how much of the stamina recovery the current motion allows
	public virtual float GetRelax()
	{
		// Stamina.Update multiplies its recovery by this value, so stamina refills only in Idle or
		// Run.
		return IsNeutral() ? 1.0f : 0.0f;
	}
	#endregion

	public override void Die()
	{
		// Dropping the reservation and the velocity stops a queued input or a stale move from
		// acting after death.
		ClearCommand();
		velocity = Vector3.zero;
		base.Die();
	}
}
