/*
 * Drives monster animation by feeding Animator parameters from its fields, turning queued
 * controller commands into animation commands and choosing hit reactions. SetMecanim binds Speed
 * and the smoothed RunAniX/RunAniY values. It hooks idle and hit states to empty the
 * MonsterController command queue, then adds the subclass's per-state events. Subclasses hook
 * ApplyCommand inside attack states; it feeds one dequeued command to SetCommand with zero
 * velocity, which also resets curSpeed to zero.
 */
using UnityEngine;

public class MonsterAnimation : CharacterAnimation {

	/// <summary>
	/// This value goes to the Animator's Speed parameter; SetCommand sets it from the velocity
	/// magnitude.
	/// </summary>
	protected float curSpeed;
	
	protected int forwardStep_State = Animator.StringToHash("Base Layer.ForwardStep");
	protected int backStep_State = Animator.StringToHash("Base Layer.BackStep");
	protected int leftStep_State = Animator.StringToHash("Base Layer.LeftStep");
	protected int rightStep_State = Animator.StringToHash("Base Layer.RightStep");
	
	protected int attack1_State = Animator.StringToHash("Attack.Attack1");
	protected int attack2_State = Animator.StringToHash("Attack.Attack2");
	private int attack3_State = Animator.StringToHash("Attack.Attack3");
	protected int skill1_State = Animator.StringToHash("Base Layer.Skill1");
	protected int skill2_State = Animator.StringToHash("Base Layer.Skill2");
	protected int skill3_State = Animator.StringToHash("Base Layer.Skill3");
	
	protected int usePortion_State = Animator.StringToHash("Base Layer.UsePortion");

	/// <summary>
	/// This is the target the RunAni parameters move toward, while curRunAni holds the smoothed
	/// value actually sent.
	/// </summary>
	[HideInInspector]
	public Vector2 runAniTo = Vector2.zero;
	
	protected Vector2 curRunAni = Vector2.zero;

	protected override void SetMecanim () {

		if(states == null) return;
		if(!initMecanim) return;
		
		base.SetMecanim();
		
		states[()=>curSpeed] = "Speed";
		states[()=> {
			// Each evaluation closes deltaTime*2 of the remaining gap. With deltaTime 0.02, moving
			// from 0 toward 1 gives 0.04 and then 0.0784.
			curRunAni.x = Mathf.Lerp(curRunAni.x, runAniTo.x, Time.deltaTime * 2);
			return curRunAni.x;
		}] = "RunAniX";
		
		states[()=> {
			curRunAni.y = Mathf.Lerp(curRunAni.y, runAniTo.y, Time.deltaTime * 2);
			return curRunAni.y;
		}] = "RunAniY";
		
		states["Base Layer.Idle", "Base Layer.Hit.Hit1", "Base Layer.Hit.Hit2", "Base Layer.Hit.Hit3", "Base Layer.Hit.Explode"]
			.TransitionIn(()=> {
				var monster = GetComponentInParent<MonsterController>();
				monster.commandQueue.Clear();
				ClearAll();
			});
		
		SetTransitionEvents();
	}
	
	protected virtual void SetTransitionEvents () {
		// this function must be overrided
		throw(new System.Exception("재정의 필요"));
	}
	
	public override void Reset () {
	
		curSpeed = 0;
		base.Reset();
		
		runAniTo = Vector2.zero;
		curRunAni = Vector2.zero;
	}
	
	protected void ApplyCommand () {
		var monster = GetComponentInParent<MonsterController>();
		// This dequeues only when more than one command is waiting, so the last queued entry
		// stays.
		if(monster.commandQueue.Count > 1)
		{
			var command = (Command)monster.commandQueue.Dequeue();
			SetCommand(Vector3.zero, command);
		}
	}
	
	public override void SetCommand (Vector3 vel, Command cmd) {
	
		string custom_state_name = ((MonsterController)owner).custom_state_name;
		
		// custom_state 가 있는 것은 custom_state 모션을 재생하고 종료
		if(
			cmd >= Command.CustomState &&
			custom_state_name != string.Empty
		)
		{
			// A name without a dot gets the base layer prefix: Roar becomes Base Layer.Roar, while
			// Attack.Roar is played as given. The method then returns with curCommand and curSpeed
			// unchanged.
			string ani_state_name = custom_state_name.IndexOf(".") >= 0 ? custom_state_name : string.Format("Base Layer.{0}", custom_state_name);
			animator.Play(Animator.StringToHash(ani_state_name), 0);
			return;
		}
		
		AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
		
		if(animInfo.nameHash == idle_State || animInfo.nameHash == run_State)
		{
			// A back attack can start only from idle or run. TryBackAttack is called only when cmd
			// lies in the BackAttack range.
			if(cmd >= Command.BackAttack1 && cmd <= Command.BackAttack2 && owner.TryBackAttack())
			{
				Back_Attack();
				return;
			}
		}

		float speed = vel.magnitude;
		curCommand = cmd;
		curSpeed = speed;
	}
	
	public override bool IsGuarding () {
		return false;
	}

	public override bool IsAttacking () {
		AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);

		if(
			animInfo.nameHash == attack1_State ||
			animInfo.nameHash == attack2_State ||
			animInfo.nameHash == attack3_State ||
			animInfo.nameHash == skill1_State ||
			animInfo.nameHash == skill2_State ||
			animInfo.nameHash == skill3_State
		) return true;
		return false;
	}

	public override void Hit (Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack) {
		if(!owner.HP.IsAlive) return;

		int hit_state = 0;
		// Back attacks outrank explosions, which outrank strength, and both skip the IsHitting
		// check. Strength 1 plays Hit1 without turning, while 2 and above also face lookat when it
		// is nonzero.
		if(back_attack)
		{
			hit_state = backHit_State;
		}
		else if(explode)
		{
			hit_state = explode_State;
			if(lookat != Vector3.zero) owner.transform.forward = lookat;
		}
		else
		{

			if(strength <= 0) return;
			else if(strength == 1) hit_state = hit1_State;
			else if(strength == 2)
			{
				hit_state = hit2_State;
				if(lookat != Vector3.zero) owner.transform.forward = lookat;
			}
			else if(strength >= 3)
			{
				hit_state = hit3_State;
				if(lookat != Vector3.zero) owner.transform.forward = lookat;
			}

			if(IsHitting(hit_state)) return;
		}

		if(hit_state != 0)
		{
			animator.Play(hit_state, 0);
			Stop();
		}
	}
	
	public override void Encounter () {
		animator.Play(encounter_State, 0);
	}
}
