/*
 * Boss variant of a monster that never patrols, shows its HP on the HUD once combat starts and
 * reports its death by monster index. OnDamage passes each hit through a chain of early returns
 * before HP, spawner, HUD, animation, behaviour tree and status receive it. Holding a breakable
 * part sets partAttackBy, which blocks further part holds and all damage until OnPart_Release
 * clears it.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class BossController : MonsterController
{
	/// <summary>
	/// Player attacking a held part; non-null means a part attack is in progress.
	/// </summary>
	private PlayerController partAttackBy;

	protected override void Reset()
	{
		base.Reset();

		// Bosses neither ragdoll nor explode on death.
		ragDollOnDie = false;
		explodeOnDie = false;

		partAttackBy = null;
	}

	public override void StartCombat()
	{
		base.StartCombat();

		if (playerHUD != null) {
			playerHUD.InitHP(this);
		}
	}

	public override void Patrol(GameObject[] patrol_points)
	{
		// never patrol
	}

	public override void OnDamage(Affect_Damage affect)
	{
		// Hits are ignored during a part attack, while the boss is back-attacking, from anyone but
		// its current back attacker, and in untouchable animation states.
		if(partAttackBy != null) {
			return;
		}

		if(backAttackTo != null) {
			return;
		}

		if (backAttackBy != null && affect.Creator != backAttackBy) {
			return;
		}

		if(characterAnimation.IsUntouchable()) {
			return;
		}

		// With zero detect distance the boss enters combat only when first hit.
		if(DetectDistance == 0) {
			StartCombat();
		}

		// While knocked down, only blast destruction or back-attack hits still land.
		if (affect.GetDestructionType() != DestructionType.Blast && affect.GetActionType() != ActionType.Back) {
			if (characterAnimation.IsKnockdown()) {
				return;
			}
		}

		if(affect.Creator != null) {
			affect.Creator.OnHit(affect);
		}

		if (hp != null) {
			hp.OnDamage(affect, gm.IsSuspend);
		}

		if (spawner != null) {
			spawner.OnDamage(hp.NormalizedHP);
		}

		// A killing blow stops here, so the HUD, hit reaction and status get no update.
		if(hp.IsAlive == false) {
			return;
		}
		
		if(playerHUD != null && affect.GetPhysicalDamage() > 0) {
			playerHUD.UpdateHP(this, affect);
		}

		if(IsHittableState(affect)) {
			naviAgent.enabled = false;	// clear path

			characterAnimation.Hit(affect.GetHitDirection(), affect.GetStrength(), affect.GetGuardLevel(), affect.GetAffectType() == AffectType.Explosion, backAttackBy != null);
			// The behaviour tree hears only of hits with positive strength or explosions.
			if( affect.GetStrength() > 0 || affect.GetAffectType() == AffectType.Explosion) {
				behaviorTree.OnDamage(affect);
			}
		}

		if(status != null) {
			status.OnDamage(affect);
		}
	}
	
	public override void OnDie(Affect_Damage affect)
	{
		base.OnDie(affect);

		GameCore.SendKillBoss(monsterIndex);
	}
	
	public override void OnPart_Hold(BreakablePart breakable_part)
	{
		if (hp.IsAlive == false) {
			return;
		}
		
		if (partAttackBy != null) {
			return;
		}
		
		if (gm.LocalPlayer != null)
		{	
			// 白兵は無効
			if (gm.LocalPlayer.IsBackAttacking) {
				return;
			}
			
			// Setting the holder first makes repeated holds and damage return early during the
			// part attack.
			partAttackBy = gm.LocalPlayer;
			
			ClearAffects();
			
			characterAnimation.Part_Hold();
			
			behaviorTree.OnPart_Hold();

			// The break is announced before the local player starts the part attack.
			GameCore.SendPartBreak(monsterIndex, breakable_part);

			partAttackBy.StartPart_Attack(breakable_part);
		}
	}

	public override void OnPart_Hit()
	{
		if (hp.IsAlive == false) {
			return;
		}
		characterAnimation.Part_Hit();
	}

	public override void OnPart_Release(BreakablePart breakable_part)
	{
		// Clearing the holder lets OnDamage and OnPart_Hold accept input again.
		partAttackBy = null;
		
		characterAnimation.Part_Release(breakable_part.part);

		behaviorTree.OnPart_Release();

		if (spawner != null) {
			spawner.DropBodyParts(breakable_part.part, breakable_part.transform.position);
		}
	}

	public override void MakeGroggy(float hold_time)
	{
		Affect_Stun sa = null;
		// Only the first stun affect found is removed before the groggy state starts.
		foreach (var a in holdingAffects) {
			sa = a as Affect_Stun;
			if (sa != null) {
				break;
			}
		}
		if (sa != null) {
			RemoveAffect(sa);			
		}
		
		ClearAniActions();
		
		characterAnimation.Groggy();
		
		behaviorTree.OnGroggy(hold_time);
	}

	public override void ReleaseGroggy()
	{
		if (status != null) {
			status.EndGroggy();
		}
	}
}
