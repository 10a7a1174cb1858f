/*
 * Drives the animator for a shackle character whose guard is a held state rather than a stance
 * toggle. SetCommand reserves Guard while Guard input arrives and clears it on None, and
 * ApplyCommand then sets the Guard command through GuardTo. While GuardIdle or GuardRun plays,
 * UpdateGuard moves the character with low RunTo values. Evade input becomes a ForwardStep
 * carrying the input direction, or a BackStep for zero input. Hit and IsDefensing map hit strength
 * onto hit or defense animations, and IsDefensing checks only up to Defense3.
 */
using UnityEngine;
using MyPacket;

public class ShacklePlayerAnimation : PlayerAnimation
{
	//애니메이션
	private int guardIdle_State = Animator.StringToHash("Base Layer.GuardIdle");
	private int guardRun_State = Animator.StringToHash("Base Layer.GuardRun");
	
	/// <summary>
	/// Defense hashes ordered by hit strength; Hit picks one and IsDefensing compares them.
	/// </summary>
	private int defense0_State = Animator.StringToHash("Defense.Defense0");
	private int defense1_State = Animator.StringToHash("Defense.Defense1");
	private int defense2_State = Animator.StringToHash("Defense.Defense2");
	private int defense3_State = Animator.StringToHash("Defense.Defense3");
	private int defense4_State = Animator.StringToHash("Defense.Defense4");
	
	/// <summary>
	/// Each element particle name not yet in the list is loaded from
	/// Particle/Shackle/&lt;ElementType&gt;/&lt;name&gt;; existing names are kept and failed loads
	/// skipped.
	/// </summary>
	public override void SetParticlePrefabs()
	{
		base.SetParticlePrefabs();
		
		foreach(string elementParticlePrefab in elementParticlePrefabs)
		{
			if(!particlePrefabList.ContainsKey(elementParticlePrefab))
			{
				string resourcePath = Util.AppendString("Particle/Shackle/", owner.ElementType, "/", elementParticlePrefab);
				GameObject particlePrefab = ResourcesMgr.LoadResource(resourcePath) as GameObject;
				if(particlePrefab != null)
				{
					AddParticlePrefab(elementParticlePrefab, particlePrefab);
				}
			}
		}
	}
	
	protected override void SetMecanim()
	{
		if (states == null)
			return;
		
		if (!initMecanim)
			return;
		
		base.SetMecanim();		
		
		// Both guard states run UpdateGuard as their update callback, so guard movement is handled
		// there.
		states["Base Layer.GuardIdle", "Base Layer.GuardRun"]
			.Update(UpdateGuard);
		
		states["Base Layer.Evade.ForwardStep"]
			
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.7f, EndCommand);
		
		// BackStep opens no command window; it only calls ClearAll on entry.
		states["Base Layer.Evade.BackStep"]
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		//공격
		states["Base Layer.Attack.Evade_Attack"]
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.7f, EndCommand);
		
		states["Base Layer.Attack.Casting_1"]	
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.7f, EndCommand);
		
		states["Base Layer.Attack.Casting_2"]	
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);
		
		states["Base Layer.Attack.Casting_3"]	
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);

		states["Base Layer.Attack.Fire_1"]	
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.5f, EndCommand);
		
		states["Base Layer.Attack.Fire_2"]	
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		states["Base Layer.Attack.Fire_3"]	
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);		
		
		states["Base Layer.Attack.Fire_4"]	
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		//방어
		states["Base Layer.Defense.Defense0"]
			.TransitionIn(OnAnimatorTransitionIn);
		
		states["Base Layer.Defense.Defense1"]
			.TransitionIn(OnAnimatorTransitionIn);
		
		states["Base Layer.Defense.Defense2"]
			.TransitionIn(OnAnimatorTransitionIn);
		
		states["Base Layer.Defense.Defense3"]
			.TransitionIn(OnAnimatorTransitionIn);
		
		states["Base Layer.Defense.Defense4"]
			.TransitionIn(OnAnimatorTransitionIn);		
	}
	
	/// <summary>
	/// With no input, speed decays by a Lerp factor of deltaTime*20 down to 0.1, and Stop is then
	/// called only while curSpeed is still nonzero. With input, RunTo uses the low 0.3 and 0.3
	/// values.
	/// </summary>
	void UpdateGuard()
	{
		if (!owner.HP.IsAlive)
			return;
		
		UpdateForward();		
		
		if (velocity == Vector3.zero)		
		{
			if(curSpeed > 0.1f)
			{
				curSpeed = Mathf.Lerp(curSpeed, 0f, Time.deltaTime * 20f);
			}
			else if(curSpeed != 0f)
			{
				Stop();
			}
			
			runAniTo = Vector2.zero;
            curRunAni = Vector2.zero;
		}
		else
		{
			RunTo(velocity, 0.3f, 0.3f);
		}
	}
		
	
	/// <summary>
	/// After the base handling, Evade becomes a step and Guard sets the Guard command.
	/// </summary>
	protected override void ApplyCommand(Vector3 direction, Command cmd)
	{		
		if (!owner.HP.IsAlive)
			return;
		
		base.ApplyCommand(direction, cmd);
		
		switch (cmd)
		{			
			case Command.Evade: EvadeTo(direction); break;			
			case Command.Guard: GuardTo(direction); break;			
		}
	}

	
	/// <summary>
	/// Nonzero horizontal input always yields ForwardStep. The input direction is stored in
	/// cmdDirection only when a threshold is passed: forward or back beyond 0.8, or sideways beyond
	/// 0.2; otherwise cmdDirection keeps its old value. Zero input gives BackStep with a zero
	/// direction.
	/// </summary>
	void EvadeTo(Vector3 to)
	{	
		
		if(!owner.Stamina.IsEnough(0))
			return;
		
		Vector3 foward = owner.transform.forward;
		foward.y = 0;
		foward.Normalize();
		
		Vector3 right = owner.transform.right;
		right.y = 0;
		right.Normalize();
		
		Vector3 direction = to;
		direction.y = 0;
		direction.Normalize();
		
		if (direction == Vector3.zero) {

			cmdDirection = direction;
			curCommand = Command.BackStep;
		} else {
			
			float front_dot = Vector3.Dot(direction, foward);
			float side_dot = Vector3.Dot(direction, right);
			//UpStep은 일단 사용하지 않기로 한다.
			const float diagonal_threshold = 0.8f;
			const float side_threshold = 1-diagonal_threshold;
			if (front_dot > diagonal_threshold) {
				cmdDirection = direction;
			} else if (front_dot < -diagonal_threshold) {
				cmdDirection = direction;
			} else if (side_dot < -side_threshold) {
				cmdDirection = direction;
			} else if (side_dot > side_threshold) {
				cmdDirection = direction;
			}
			curCommand = Command.ForwardStep;
		}
	}
	
	/// <summary>
	/// Does nothing while layer 0 is blending between states, so the Guard command is set only from
	/// a settled state.
	/// </summary>
	void GuardTo(Vector3 dir)
	{	
		bool in_transition = animator.IsInTransition(0);
		if (in_transition)
			return;
		
		curCommand = Command.Guard;
	}
	
	/// <summary>
	/// Only the two guard states and Defense0 count; no stance value is involved.
	/// </summary>
	public override bool IsGuarding()
	{		
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		
		if (info.nameHash == guardIdle_State || 
			info.nameHash == guardRun_State || 
			info.nameHash == defense0_State)
		{
			return true;
		}
	
		return false;
	}
	
	/// <summary>
	/// Guard input updates velocity on every call and reserves Guard only when it is not already
	/// the current command, so held input reserves once. A None command clears an active Guard
	/// before the base handling.
	/// </summary>
	public override void SetCommand(Vector3 vel, Command cmd)
	{			
		switch(cmd)
		{
		case Command.Evade:
			ReserveCommand(vel, cmd);
			break;
		case Command.Guard:
			velocity = vel;
			if(curCommand != Command.Guard)
				ReserveCommand(vel, cmd);
			break;
		case Command.None:
			if(curCommand == Command.Guard)
				ClearCommand();
			base.SetCommand(vel, cmd);
			break;
		
		default:
			base.SetCommand(vel, cmd);
			break;
		}
	}
	
	/// <summary>
	/// Uses the same priority and strength bands as described for guarded and unguarded hits;
	/// Defense0 plays immediately for guarded strength 0 or less.
	/// </summary>
	public override void Hit(Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack)
	{
		if (!owner.HP.IsAlive)
			return;
		
		int hitState = 0;
		
		//방어 애니메이션	
		if(back_attack)
		{
			hitState = backHit_State;
		}
		else if (explode)
		{
			hitState = explode_State;
			
			if(lookat != Vector3.zero)
				owner.transform.forward = lookat;
		}
		else if (guard_level > 0) 
		{			
			if(strength <= 0)
			{
				animator.Play(defense0_State, 0, 0.0f);
				return;
			}
			else if(strength == 1)
			{
				hitState = defense1_State;
			}
			else if(strength == 2)
			{
				hitState = defense2_State;
				
				if(lookat != Vector3.zero)
					owner.transform.forward = lookat;
			}			
			else if(3 <= strength && strength <= 9)
			{
				hitState = defense3_State;
				
				if(lookat != Vector3.zero)
					owner.transform.forward = lookat;
			}
			else
			{
				hitState = defense4_State;
				
				if(lookat != Vector3.zero)
					owner.transform.forward = lookat;
			}
			
			if (IsDefensing(hitState))
				return;
		}
		else
		{
			if(strength <= 0)
				return;

			if(strength == 1)
			{	
				hitState = hit1_State;
			}
			else if(strength == 2)
			{
				hitState = hit2_State;
				
				if(lookat != Vector3.zero)
					owner.transform.forward = lookat;
			}
			else if(strength >= 3)
			{
				hitState = hit3_State;
				
				if(lookat != Vector3.zero)
					owner.transform.forward = lookat;
			}
			
			if (IsHitting(hitState))
				return;
		}
			
		// A chosen state plays on layer 0, and movement is stopped and velocity cleared.
		if (hitState != 0)
		{	
			animator.Play(hitState, 0);
			Stop();
			velocity = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Returns true when the current state is the requested defense or is Defense3. Defense4 is not
	/// in this chain, so while Defense4 plays, only a new Defense4 request returns true.
	/// </summary>
	public bool IsDefensing(int defense_state)
	{
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		
		if(info.nameHash == defense_state)
			return true;
		
		if(info.nameHash ==	defense1_State)
		{
			if(defense_state == defense2_State ||
				defense_state == defense3_State)
			{				
				return false;
			}
		}
		else if(info.nameHash ==	defense2_State)
		{
			if(defense_state == defense3_State)
			{				
				return false;
			}
		}
		else if(info.nameHash ==	defense3_State)
		{
			return true;
		}
		
		return false;
	}
}
