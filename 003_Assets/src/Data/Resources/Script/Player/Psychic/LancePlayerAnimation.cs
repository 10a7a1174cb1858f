/*
 * Drives the animator for a lance character that switches between a normal stance and a guard
 * stance. stanceTo holds the target stance (0 normal, 1 guard) and curStanceTo holds the smoothed
 * value that SetMecanim feeds into the animator's Stance parameter. Entering the Change_Stance
 * state switches to guard, and StanceTo leaves it. UpdateNeutral, SkillTo, IsGuarding and GetRelax
 * read curStanceTo to choose run values, the skill state and guard status. SetCommand reserves
 * Evade and sends Guard to StanceTo, and ApplyCommand turns Evade into a directional step. Hit
 * maps hit strength onto hit or defense animations, and IsDefensing decides whether a new defense
 * is skipped.
 */
using UnityEngine;
using MyPacket;

public class LancePlayerAnimation : PlayerAnimation
{
	//수치
	private float stanceTo;
	/// <summary>
	/// Smoothed stance value sent to the animator; the guard checks compare it with exactly 1.0, so
	/// guard counts only once the value has been snapped or set to 1.
	/// </summary>
	private float curStanceTo;
	
	//애니메이션
	protected int skill2_State = Animator.StringToHash("Base Layer.Skill2");
	
	/// <summary>
	/// Guard step hashes; IsGuarding treats these states as guarding while in full guard stance.
	/// </summary>
	private int guard_ForwardStep_State = Animator.StringToHash("Evade.Guard_ForwardStep");
	private int guard_BackStep_State = Animator.StringToHash("Evade.Guard_BackStep");
	private int guard_LeftStep_State = Animator.StringToHash("Evade.Guard_LeftStep");
	private int guard_RightStep_State = Animator.StringToHash("Evade.Guard_RightStep");
	
	/// <summary>
	/// Defense hashes ordered by hit strength; Hit picks one and IsDefensing compares them.
	/// </summary>
	private int defense0_State = Animator.StringToHash("Defense.Defense0");
	private int defense1_State = Animator.StringToHash("Defense.Defense1");
	private int defense2_State = Animator.StringToHash("Defense.Defense2");
	private int defense3_State = Animator.StringToHash("Defense.Defense3");
	private int defense4_State = Animator.StringToHash("Defense.Defense4");

	/// <summary>
	/// After the base list loads, each element particle name not yet in the list is loaded from
	/// Particle/Lance/&lt;ElementType&gt;/&lt;name&gt;; names already present are kept, and a
	/// failed load is skipped without error.
	/// </summary>
	public override void SetParticlePrefabs()
	{
		base.SetParticlePrefabs();
		
		foreach(string elementParticlePrefab in elementParticlePrefabs)
		{
			if(!particlePrefabList.ContainsKey(elementParticlePrefab))
			{
				string resourcePath = Util.AppendString("Particle/Lance/", owner.ElementType, "/", elementParticlePrefab);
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
		// Both checks return before base.SetMecanim, so nothing is registered until states exists
		// and initMecanim is set.
		if (states == null)
			return;
		
		if (!initMecanim)
			return;
		
		base.SetMecanim();
		
		//애니메이션값 설정
		states[new System.Func<float>(() => {
			if(Mathf.Abs(curStanceTo - stanceTo) < 0.01f)
			{
				curStanceTo = stanceTo;
			}
			else 
			{
				curStanceTo = Mathf.Lerp(curStanceTo, stanceTo, Time.deltaTime * 10.0f);
			}
			return curStanceTo;
		})] = "Stance";
		
		// Entering Change_Stance jumps straight to full guard without blending, so IsGuarding and
		// GetRelax see 1.0 at once.
		states["Base Layer.Change_Stance"].TransitionIn(() => {
			stanceTo = 1.0f;
			curStanceTo = 1.0f;
		});
		
		states["Base Layer.Skill2"].TransitionIn(ClearAll);
		
		states["Base Layer.Change_Stance"].TransitionIn(ClearAll);
		
		// States that allow chaining open a command window, calling StartCommand at 0.2 and
		// EndCommand at 0.7 (0.6 or 0.75 for some attacks).
		states["Base Layer.Evade.Normal_ForwardStep", 
			"Base Layer.Evade.Normal_BackStep", 
			"Base Layer.Evade.Normal_LeftStep", 
			"Base Layer.Evade.Normal_RightStep"]
			
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.7f, EndCommand);	
		
		states["Base Layer.Evade.Guard_ForwardStep", 
			"Base Layer.Evade.Guard_BackStep", 
			"Base Layer.Evade.Guard_LeftStep", 
			"Base Layer.Evade.Guard_RightStep"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.7f, EndCommand);
		
		states["Base Layer.Attack.Evade_Attack"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.75f, EndCommand);
				
		states["Base Layer.Attack.Normal_Pierce_001"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);
		
		states["Base Layer.Attack.Normal_Pierce_002"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);
		
		// Combo finishers only call ClearAll on entry and register no command window.
		states["Base Layer.Attack.Normal_Pierce_003"]
					
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		states["Base Layer.Attack.Normal_Pierce_004"]
					
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		states["Base Layer.Attack.Normal_Pierce_005"]
					
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		states["Base Layer.Attack.Normal_Shield_001"]
					
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		states["Base Layer.Attack.Normal_Shield_002"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);
		
		states["Base Layer.Attack.Normal_Shield_003"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);
		
		states["Base Layer.Attack.Guard_Pierce_001"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);
		
		states["Base Layer.Attack.Guard_Pierce_002"]
					
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		states["Base Layer.Attack.Guard_Shield_001"]
					
			.Start(SetCmdDirection)
			.TransitionIn(OnAnimatorTransitionIn)
			.At(0.2f, StartCommand)
			.At(0.6f, EndCommand);
		
		states["Base Layer.Attack.Guard_Pierce_003"]
					
			.Start(SetCmdDirection)
			.TransitionIn(ClearAll);
		
		// Defense states register only the transition callback, with no command window.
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
	/// Runs only when no command is active and the character is neutral.
	/// </summary>
	protected override void UpdateNeutral()
	{	
		if(curCommand != Command.None)		
			return;
		
		if(!IsNeutral())
			return;
		
		UpdateForward();
		
		// With no input, speed decays by a Lerp factor of deltaTime*20 until it is 0.1 or less,
		// and then Stop is called; the run blend is zeroed either way.
		if (velocity == Vector3.zero)		
		{
			if(curSpeed > 0.1f)
			{
				curSpeed = Mathf.Lerp(curSpeed, 0f, Time.deltaTime * 20f);
			}
			else
			{
				Stop();
			}
			
			runAniTo = Vector2.zero;
            curRunAni = Vector2.zero;	
		}
		else
		{
			// Guard stance runs with the smaller RunTo values (0.7, 0.5) instead of (1, 0.7).
			if(curStanceTo < 1.0f)
				RunTo(velocity, 1f, 0.7f);
			else
				RunTo(velocity, 0.7f, 0.5f);
		}
		
		// StartCommand is called on every neutral frame, and EndCommand follows only when a
		// reserved command other than None is waiting.
		StartCommand();
		
		if(reservedCmd != null && reservedCmd.command != Command.None)
			EndCommand();
	}

	/// <summary>
	/// Dead characters ignore commands; after the base handling, Evade is turned into a step by
	/// EvadeTo.
	/// </summary>
	protected override void ApplyCommand(Vector3 direction, Command cmd)
	{		
		if (!owner.HP.IsAlive)
			return;
		
		base.ApplyCommand(direction, cmd);
			
		switch (cmd)
		{			
			case Command.Evade: EvadeTo(direction); break;						
		}
			
	}
	
	/// <summary>
	/// Returns without effect when the character is dead, not neutral, already in either skill
	/// state, or fails the stamina check. Otherwise it plays skill1 in normal stance and skill2
	/// once curStanceTo reaches 1, from the start; both start the Skill1 cool time.
	/// </summary>
	protected override void SkillTo(Vector3 dir)
	{		
		if (!owner.HP.IsAlive)
			return;
		
		if (!IsNeutral())
			return;
		
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		if (info.nameHash == skill1_State || info.nameHash == skill2_State)
			return;
		
		//스태미너 확인
		if(!owner.Stamina.IsEnough(0))
			return;
		
		if(curStanceTo < 1.0f)
		{
			animator.Play(skill1_State, 0, 0.0f);
		}
		else
		{
			animator.Play(skill2_State, 0, 0.0f);
		}
		
		owner.StartSkillCoolTime(Command.Skill1);
	}
	
	/// <summary>
	/// Chooses a step by comparing the flattened input with the flattened forward and right axes.
	/// Zero input gives BackStep. Forward wins when the forward dot exceeds 0.8 and back when it is
	/// below -0.8, and a side step needs a side dot beyond 0.2; e.g. input 45 degrees to the front
	/// right gives dots of about 0.71 and 0.71, so RightStep. If no branch matches, curCommand is
	/// left unchanged.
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
			cmdDirection = Vector3.zero;
			curCommand = Command.BackStep;
		} else {
			
			float front_dot = Vector3.Dot(direction, foward);
			float side_dot = Vector3.Dot(direction, right);
			//UpStep은 일단 사용하지 않기로 한다.
			const float diagonal_threshold = 0.8f;
			const float side_threshold = 1-diagonal_threshold;
			if (front_dot > diagonal_threshold) {
				cmdDirection = Vector3.zero;
				curCommand = Command.ForwardStep;
			} else if (front_dot < -diagonal_threshold) {
				cmdDirection = Vector3.zero;
				curCommand = Command.BackStep;
			} else if (side_dot < -side_threshold) {
				cmdDirection = Vector3.zero;
				curCommand = Command.LeftStep;
			} else if (side_dot > side_threshold) {
				cmdDirection = Vector3.zero;
				curCommand = Command.RightStep;
			}
		}
	}	
	
	/// <summary>
	/// Returns true only when curStanceTo is exactly 1.0 and layer 0 is in idle, run, Defense0 or a
	/// guard step; while the stance is still blending it returns false.
	/// </summary>
	public override bool IsGuarding()
	{
		if(curStanceTo == 1.0f)
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			
			if (info.nameHash == idle_State || info.nameHash == run_State || info.nameHash == defense0_State)
			{
				return true;
			}
			
			if (info.nameHash == guard_ForwardStep_State 
				|| info.nameHash == guard_BackStep_State 
				|| info.nameHash == guard_LeftStep_State 
				|| info.nameHash == guard_RightStep_State)
			{
				return true;
			}
			
		}
		
		return false;
	}
	
	/// <summary>
	/// Evade is reserved, Guard toggles the stance at once through StanceTo, and every other
	/// command goes to the base class.
	/// </summary>
	public override void SetCommand(Vector3 vel, Command cmd)
	{		
		switch(cmd)
		{
		case Command.Evade:
			ReserveCommand(vel, cmd);
			break;
		case Command.Guard:
			StanceTo(vel);
			break;
			
		default:
			base.SetCommand(vel, cmd);
			break;
		}
	}
	
	/// <summary>
	/// From normal stance (stanceTo 0) it sets the Guard command. From guard stance it drops the
	/// target to 0 and sets curStanceTo to 0.9, so the guard checks fail immediately while Stance
	/// blends down.
	/// </summary>
	protected void StanceTo(Vector3 dir)
	{
		if (!owner.HP.IsAlive)
			return;
		
		if (!IsNeutral())
			return;
		
		if(stanceTo == 0)
			curCommand = Command.Guard;
		else
		{
			stanceTo = 0.0f;
			curStanceTo = 0.9f;
		}
	}
	
	/// <summary>
	/// Resets both stance values after the base death handling, leaving normal stance with no
	/// blend.
	/// </summary>
	public override void Die()
	{
		base.Die();
		
		stanceTo = 0.0f;
		curStanceTo = 0.0f;
	}
	
	/// <summary>
	/// Picks one animation per hit in this priority: back attack, explosion, guarded hit, plain
	/// hit. Guarded hits map strength 0 or less to Defense0, which plays at once and returns early.
	/// Strength 1 maps to Defense1, 2 to Defense2, 3 to 9 to Defense3, and 10 or more to Defense4.
	/// For example, strength 5 with guard_level 1 gives Defense3 and turns the character toward
	/// lookat. Unguarded hits of strength 0 or less do nothing.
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
			
			// Skips the new defense whenever IsDefensing returns true for it.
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
	/// Returns true only when the current layer-0 state is the requested defense, or is Defense4
	/// whatever is requested; every other combination returns false.
	/// </summary>
	public bool IsDefensing(int defense_state)
	{
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		
		if(info.nameHash == defense_state)
			return true;
		
		if(info.nameHash ==	defense1_State)
		{
			if(defense_state == defense2_State ||
				defense_state == defense3_State ||
				defense_state == defense4_State)
			{				
				return false;
			}
		}
		else if(info.nameHash ==	defense2_State)
		{
			if(defense_state == defense3_State ||
				defense_state == defense4_State)
			{				
				return false;
			}
		}
		else if(info.nameHash ==	defense3_State)
		{
			if(defense_state == defense4_State)
			{				
				return false;
			}
		}
		else if(info.nameHash ==	defense4_State)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// In full guard stance, idle and run report a fixed 0.7; otherwise the base value is used.
	/// </summary>
	public override float GetRelax()
	{		
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		if(curStanceTo == 1.0f)
		{		
			if(info.nameHash == idle_State || info.nameHash == run_State)
				return 0.7f;
		}
		
		return base.GetRelax ();
	}
}
