/*
 * Handles animation for a monster that can block. It reports guarding only while stepping,
 * running, idling or in Defense0. When a hit arrives with a positive guard level, it plays the
 * defense state of the same strength in place of the ordinary hit reaction. Attack1 and Attack2
 * pull the next queued command at point 0.3.
 */
using UnityEngine;

public class GuardMonsterAnimation : MonsterAnimation {

	private int defense0_State = Animator.StringToHash("Defense.Defense0");
	private int defense1_State = Animator.StringToHash("Defense.Defense1");
	private int defense2_State = Animator.StringToHash("Defense.Defense2");
	private int defense3_State = Animator.StringToHash("Defense.Defense3");

	/// <summary>
	/// This overrides without calling base, whose version throws. Attack3 and Attack7 clear on
	/// entry but never call ApplyCommand.
	/// </summary>
	protected override void SetTransitionEvents () {
		
		states["Base Layer.Attack.Attack1"]
			.TransitionIn(ClearAll)
			.At(0.3f, ApplyCommand);
		
		states["Base Layer.Attack.Attack2"]
			.TransitionIn(ClearAll)
			.At(0.3f, ApplyCommand);
		
		states["Base Layer.Attack.Attack3"]
			.TransitionIn(ClearAll);

		states["Base Layer.Attack.Attack7"]
			.TransitionIn(ClearAll);
	}

	public override bool IsGuarding () {
		AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);

		// Stun or the die state outranks every other check, so a stunned monster standing in idle
		// is not guarding.
		if(animator.GetBool("Stun") || animInfo.nameHash == die_State) return false;
		if(
			animInfo.nameHash == forwardStep_State ||
			animInfo.nameHash == backStep_State ||
			animInfo.nameHash == leftStep_State ||
			animInfo.nameHash == rightStep_State ||
			animInfo.nameHash == defense0_State ||
			animInfo.nameHash == run_State ||
			animInfo.nameHash == idle_State
		) return true;
		return false;
	}

	public override void Hit (Vector3 lookat, int strength, int guard_level, bool explode, bool back_attack) {
		if(!owner.HP.IsAlive) return;

		int hit_state = 0;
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
			// Zero or negative strength never plays a hit. With a guard it restarts Defense0 from
			// time 0; without a guard nothing happens.
			if(strength <= 0)
			{
				if(guard_level > 0) animator.Play(defense0_State, 0, 0);
				return;
			}
			else if(strength == 1)
			{
				if(guard_level > 0)
				{
					hit_state = defense1_State;
				}
				else
				{
					hit_state = hit1_State;
				}
			}
			else if(strength == 2)
			{
				// Example: strength 2 with guard_level 1 picks Defense2, and the monster turns to
				// face lookat unless lookat is zero.
				if(guard_level > 0)
				{
					hit_state = defense2_State;
				}
				else
				{
					hit_state = hit2_State;
				}
				if(lookat != Vector3.zero) owner.transform.forward = lookat;
			}
			else if(strength >= 3)
			{
				if(guard_level > 0) 
				{
					hit_state = defense3_State;
				}
				else
				{
					hit_state = hit3_State;
				}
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
}
