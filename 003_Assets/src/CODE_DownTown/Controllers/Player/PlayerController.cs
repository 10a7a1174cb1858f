/*
 * Drives the player character: it reads ability, buffs and player data into HP, stamina and status
 * resistances, turns input into camera-relative movement, and routes hits, deaths and the special
 * back and part attacks. Reset must run after Player.Instance exists, because it reads the camera
 * yaw and then SetAbility fills every gauge from the player data. The enableInput flag is shared
 * state: back holds, back attacks and part attacks clear it, and the matching end or release
 * methods set it again. Buffs are stacked in a dictionary and only affect stats when SetAbility or
 * ResetAbility runs next.
 */
using UnityEngine;
using Exploder;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(Status))]
[RequireComponent(typeof(Stamina))]
[RequireComponent(typeof(HP))]
[RequireComponent(typeof(CharacterController))]
public class PlayerController : MoveController
{
	public int defenseLevel;

	public float pauseOnHit;

	/// <summary>
	/// Yaw-only rotation of the main camera, captured in Reset, so that stick input is read
	/// relative to the view and not to the world.
	/// </summary>
	private Quaternion screenMovementSpace;

	private Vector3 screenMovementForward;

	private Vector3 screenMovementRight;

	private Player player;

	private bool enableInput;

	private CameraMan cameraMan;

	private GameObject audioListenerObject;

	private Transform cachedAudioListenerTransform;

	/// <summary>
	/// Counts of stacked buffs per skill; SetAbility adds each skill's ability once per stack.
	/// </summary>
	private Dictionary<SecureSDataSkill, byte> buffs = new Dictionary<SecureSDataSkill, byte>();

	protected override void Init()
	{
		base.Init();

		stamina = GetComponent<Stamina>();

		if (characterController != null)
		{
			// A near-zero step offset means the CharacterController barely climbs ledges by
			// itself.
			characterController.stepOffset = 0.001f;
		}
	}

	public override void LoadAdditionalData()
	{
		elementType = Player.Instance.GetElementType();
		base.LoadAdditionalData();
	}

	protected override void Reset()
	{
		tag = "Player";
		int lm = LayerMask.NameToLayer("player");
		gameObject.layer = lm;

		player = Player.Instance;
		base.Reset();

		if (cameraMan != null)
		{
			cameraMan.Reset(this);
		}
		
		// Only the camera's y angle is kept. For example, with a camera yaw of 90, a forward input
		// of (0,1) maps to world +x.
		screenMovementSpace = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
		cachedTransform.rotation *= screenMovementSpace;

		screenMovementForward = screenMovementSpace * Vector3.forward;
		screenMovementRight = screenMovementSpace * Vector3.right;

		// Input is enabled again here, so Revive, which calls Reset, also undoes any lock left
		// over from a back hold or part attack.
		enableInput = true;
	}

	protected override void SetSkinMaterial()
	{
		GameMgr.SkinMaterial skin = gm.playerMaterial;

		Renderer[] components = GetComponentsInChildren<Renderer>();
		foreach (Renderer ren in components)
		{
			if (!ren.enabled)
			{
				continue;
			}

			if (ren.material.HasProperty("_Color"))
			{
				ren.material.SetColor("_Color", skin.mainColor);
			}

			if (ren.material.HasProperty("_SpecColor"))
			{
				ren.material.SetColor("_SpecColor", skin.specularColor);
			}

			if (ren.material.HasProperty("_ReflectColor"))
			{
				ren.material.SetColor("_ReflectColor", skin.reflectionColor);
			}

			if (ren.material.HasProperty("_Shininess"))
			{
				ren.material.SetFloat("_Shininess", skin.shininess);
			}

			if (ren.material.HasProperty("_Intensity"))
			{
				ren.material.SetFloat("_Intensity", skin.intensity);
			}
		}
	}

	public void SetCameraMan(CameraMan camera_man)
	{
		cameraMan = camera_man;
		cameraMan.Reset(this);

		// The listener is created once and is reused by later calls; Update keeps it 2 units above
		// the player.
		if (audioListenerObject == null)
		{
			audioListenerObject = new GameObject("AudioListener");
			audioListenerObject.AddComponent<AudioListener>();
			cachedAudioListenerTransform = audioListenerObject.transform;
		}     
	}

	/// <summary>
	/// Recomputes the stats but keeps the damage already taken. SetAbility's hp.Reset refills
	/// health, so health is rebuilt from the old value: max 1000 with health 600, raised to max
	/// 1200, gives 600 + 1200 - 1000 = 800.
	/// </summary>
	public void ResetAbility()
	{
		float maxHPOld = hp.maxHealth;
		float hpOld = hp.health;

		SetAbility();

		hp.health = hpOld + hp.maxHealth - maxHPOld;
	}

	protected override void SetAbility()
	{
		base.SetAbility();

		if (player != null)
		{
			elementType = player.GetElementType();
			abnormalType = player.GetAbnormalType();
			guardLevel = player.GetGuardLevel();
			backAttackable = true; 
			
			// The base ability is loaded first, and buff stacks are added on top, so a buff with 3
			// stacks adds its ability 3 times.
			player.GetAbility(out ability);

			foreach (KeyValuePair<SecureSDataSkill, byte> pair in buffs)
			{
				for (int i = 0; i < pair.Value; i++)
					ability.Add(pair.Key.Ability);
			}

			ability.DefenseLevel = defenseLevel;

			SecureSDataPlayer playerData = player.GetPlayerData();
			if (playerData != null)
			{
				level = (int)playerData.Level;

				if (hp != null)
				{
					hp.maxHealth = (int)playerData.Max_HP;
					// Skill values are scaled by 0.0001, so 10000 means +100%. Max_HP 1000 with
					// AddMaxHP 500 gives 1000 + 1000 * 0.05 = 1050.
					hp.maxHealth += hp.maxHealth * (ability.GetSkillValue(SkillType.AddMaxHP) * 0.0001f);
					hp.Reset();
					hp.SetExtraLife(ability.GetSkillValue(SkillType.AutoRecovery));
				}

				if (stamina != null)
				{
					stamina.maxStamina = (int)playerData.Max_ST;
					stamina.maxStamina += stamina.maxStamina * (ability.GetSkillValue(SkillType.AddMaxST) * 0.0001f);
					stamina.maxRecoverPerSec = (int)playerData.Max_ST_Recover;
					stamina.maxRecoverPerSec += ability.GetSkillValue(SkillType.AddRecoveryST);
					stamina.Reset();
				}

				if (status != null)
				{
					// Each abnormal's threshold comes from the player data's resist value, and its
					// affect comes from the player affect table through GetAffect.
					status.SetGroggyAffect(GetAffect(AffectType.Groggy.ToString()));

					Abnormal stunAbnormal = status.GetAbnormal(AbnormalType.Stun);
					if (stunAbnormal != null)
					{
						stunAbnormal.maxValue = (int)playerData.StunResist;
						stunAbnormal.SetAffectData(GetAffect(AbnormalType.Stun.ToString()));
					}
					
					Abnormal weakAbnormal = status.GetAbnormal(AbnormalType.Weak);
					if (weakAbnormal != null)
					{
						weakAbnormal.maxValue = (int)playerData.WeakResist;
						weakAbnormal.SetAffectData(GetAffect(AbnormalType.Weak.ToString()));
					}

					Abnormal poisonAbnormal = status.GetAbnormal(AbnormalType.Poison);
					if (poisonAbnormal != null)
					{
						poisonAbnormal.maxValue = (int)playerData.PoisonResist;
						poisonAbnormal.SetAffectData(GetAffect(AbnormalType.Poison.ToString()));
					}

					Abnormal explosionAbnormal = status.GetAbnormal(AbnormalType.Explosion);
					if (explosionAbnormal != null)
					{
						explosionAbnormal.maxValue = (int)playerData.ExplosionResist;
						explosionAbnormal.SetAffectData(GetAffect(AbnormalType.Explosion.ToString()));
					}

					status.Reset();
				}

				if (playerHUD != null)
				{
					playerHUD.InitPlayerGauge(this);
				}
			}
		}
	}

	/// <summary>
	/// Runs every FixedUpdate, so the target always follows whatever monster the camera has
	/// focused, and it is cleared when there is none.
	/// </summary>
	public override bool SearchTargetController()
	{
		if (cameraMan != null)
		{
			MonsterController monster = cameraMan.FocusedMonster;
			if (monster != null)
			{
				SetTargetController(monster);

				return true;
			}
			else
			{
				ClearTargetController();
			}
		}

		return false;
	}

	public override void SetTargetController(MoveController target)
	{
		// The HUD aim only moves when the target actually changes, and the base call always runs.
		if (targetController != target)
		{
			if (playerHUD != null)
			{
				playerHUD.SetAim(target.gameObject);
			}
		}
		
		base.SetTargetController(target);
	}

	public override void ClearTargetController()
	{
		if (targetController != null)
		{
			if (playerHUD != null)
			{
				playerHUD.CancelAim();
			}
		}

		base.ClearTargetController();
	}

	public override bool IsAiming()
	{
		if (cameraMan != null)
		{
			if (cameraMan.FocusedMonster != null)
			{
				return true;
			}
		}

		return false;
	}

	protected override void Update()
	{
		base.Update();

		if (hp.IsAlive == false)
		{
			return;
		}

		if (characterController != null)
		{
			// The horizontal speed is copied each frame and a fixed 9.8 units/s fall is added; it
			// does not build up. While the animation is paused, the horizontal motion is dropped
			// but the fall still applies.
			Vector3 gravity = speed;

			if (characterAnimation != null)
			{
				if (characterAnimation.IsPause() == true)
				{
					gravity = Vector3.zero;
				}
			}

			gravity.y -= 9.8f;
			characterController.Move(gravity * Time.deltaTime);
		}

		if (cachedAudioListenerTransform != null)
		{
			Vector3 pos = cachedTransform.position;
			pos.y += 2f;
			cachedAudioListenerTransform.position = pos;
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		SearchTargetController();
	}

	protected override void CheckGround()
	{
		base.CheckGround();

		// float.MaxValue marks that no fall is in progress. A drop of more than 0.3 plays the
		// falling animation, unless the player is back-attacking or part-attacking, and a drop of
		// more than 8 kills the player.
		if (startFallingHeight != float.MaxValue)
		{
			float dist = Mathf.Abs(startFallingHeight - cachedTransform.position.y);

			if (dist > 0.3f)
			{
				if (characterAnimation != null)
				{
					if (IsBackAttacking == false)
					{
						if (partAttackTo == null)
						{
							characterAnimation.Falling();
						}
					}
				}
			}

			if (dist > 8f)
			{
				hp.KillMySelf(true);
			}
		}
	}

	public override void SetCommand(Vector3 move_input, Command cmd)
	{
		// While back-attacking, commands are ignored outright. When input is disabled, the
		// character is stopped by an explicit Move(zero).
		if (IsBackAttacking == true)
		{
			return;
		}

		if (enableInput == false)
		{
			Move(Vector3.zero);
			return;
		}

		if (hp.IsAlive == false)
		{
			return;
		}

		Vector3 input = Vector3.zero;
		var process = gm.CurProcess;

		// Once the game has reached End, or while stunned, both the movement and the command are
		// blanked, but the animation still receives the blank command.
		if (process == GameMgr.GameProcess.End)
		{
			cmd = Command.None;
		}
		else
		{
			if (status.IsAbnormalActivate(AbnormalType.Stun))
			{
				cmd = Command.None;
			}
			else
			{
				input = move_input.x * screenMovementRight + move_input.y * screenMovementForward;
				input.Normalize();
			}
		}

		if (characterAnimation != null)
		{
			characterAnimation.SetCommand(input, cmd);
		}
	}

	public void OnTargeting(bool isTargeting)
	{
		if (cameraMan == null)
		{
			return;
		}

		if (isTargeting)
		{
			cameraMan.Lock();
		}
		else
		{
			cameraMan.UnLock();
		}
	}

	protected override void SetActionDatas()
	{
		base.SetActionDatas();

		// Weapon-specific actions are added only under names the base has not already registered,
		// so an existing entry wins. Each added action is initialised with this controller's GUID
		// before SetAffects runs.
		string weaponKey = player.GetWeaponType().ToString();

		List<SecureSDataAction> actions = SystemDataMgr.Instance.PlayerActionMgr.Find(weaponKey);
		if (actions != null)
		{
			foreach (SecureSDataAction action in actions)
			{
				if (actionDatas.ContainsKey(action.Name) == false)
				{
					action.Init(GUID);
					actionDatas.Add(action.Name, action);
				}
			}
		}

		SetAffects();
	}

	public override SecureSDataAffect GetAffect(string name)
	{
		return SystemDataMgr.Instance.PlayerAffectMgr.Find(name);
	}

	/// <summary>
	/// Returns the effective guard level, with 0 meaning no guard. dir points from the attacker to
	/// the player, so an attacker straight in front gives an angle near 180. The guard therefore
	/// holds only when the angle exceeds guardAngle, at least 50 stamina is available and stamina
	/// is above zero.
	/// </summary>
	public override int TryGuard(MoveController attacker)
	{
		if (characterAnimation != null)
		{
			if (characterAnimation.IsGuarding() == true)
			{
				Vector3 dir = (cachedTransform.position - attacker.transform.position);
				float angle = Vector3.Angle(dir, cachedTransform.forward);
				if (Mathf.Abs(angle) > guardAngle)
				{
					if (stamina.IsEnough(50f) && stamina.stamina > 0f)
						return guardLevel + (int)ability.GetSkillValue(SkillType.AddGuardLevel);
				}
			}
		}

		return 0;
	}

	public override void OnHit(Affect_Damage affect)
	{
		if (hp.IsAlive == false)
		{
			return;
		}

		if (pauseOnHit > 0f && affect != null)
		{
			if (affect.GetActionType() == ActionType.normal)
			{
				// Only normal-type actions cause the hit pause.
				StartCoroutine(HitDelay(pauseOnHit));
			}
		}
	}

	IEnumerator HitDelay(float waitTime)
	{
		if (hp.IsAlive == false)
		{
			yield return 0;
		}

		if (characterAnimation != null)
		{
			yield return 0;
		}

		characterAnimation.Pause();

		yield return new WaitForSeconds(waitTime);

		characterAnimation.Resume();
	}
	/// <summary>
	/// Damage is ignored during a part attack or the player's own back attack. While the player is
	/// held from behind, only the holder's damage gets through. Damage is also ignored while
	/// untouchable, and while knocked down unless the hit is a blast or a back action.
	/// </summary>
	public override void OnDamage(Affect_Damage affect)
	{
		if (partAttackTo != null)
		{
			return;
		}

		if (backAttackTo != null)
		{
			return;
		}

		if (backAttackBy != null)
		{
			if (affect.Creator != backAttackBy)
			{
				return;
			}
		}

		if (characterAnimation.IsUntouchable())
		{
			return;
		}

		if (affect.GetDestructionType() != DestructionType.Blast && affect.GetActionType() != ActionType.Back)
		{
			if (characterAnimation.IsKnockdown())
			{
				return;
			}
		}
		
		// The base applies the damage first, so the recorder and the ComradeController attribution
		// see the hit even when it kills. The status is updated only if the player survives.
		base.OnDamage(affect);
		if (gm.IsSuspend == false)
		{
			float dmg = affect.GetPhysicalDamage();
			gm.Recorder.OnPlayerDamage(dmg);
		}

		if (affect != null && affect.Creator != null)
		{
			ComradeController comrade = affect.Creator as ComradeController;
			if (comrade != null)
			{
				gm.Recorder.AddDamageByCorrupt(comrade.Comrade_Sn, affect.GetPhysicalDamage());
			}
		}

		if (hp.IsAlive == false)
		{
			return;
		}

		if (status != null)
		{
			status.OnDamage(affect);
		}
	}

	public override void OnDie(Affect_Damage affect)
	{
		// An active part attack is ended first, which breaks the part and clears partAttackTo
		// before the base handles the death.
		if (partAttackTo != null)
		{
			EndPart_Attack();
		}

		base.OnDie(affect);
		if (affect != null && affect.Creator != null)
		{
			ComradeController comrade = affect.Creator as ComradeController;
			if (comrade != null)
			{
				gm.Recorder.AddKilledByCorrupt(comrade.Comrade_Sn);
			}

			// The killer is told about the kill, so a PlayerController killer runs the poison
			// report in OnKillPlayer.
			affect.Creator.OnKillPlayer(this, affect);
		}

		if (gm.IsSuspend == false && affect != null)
		{
            float dmg = affect.GetPhysicalDamage();
            gm.Recorder.OnPlayerDamage(dmg);
		}
	}

	public override void OnExplosion(float timeMS, Exploder.ExploderObject.ExplosionState state)
	{
		switch (state)
		{
			case ExploderObject.ExplosionState.ExplosionFinished:
				{
					// When the explosion finishes, every fragment the pool reports as active is
					// given light probes and, if a decay setup exists, a Dissolve that copies its
					// settings. Then the player's own renderers are hidden.
					var fragments = FragmentPool.Instance.GetActiveFragments();

					foreach (Fragment frag in fragments)
					{
                        frag.meshRenderer.useLightProbes = true;
						
						if (decay != null)
						{
							Dissolve dissolve = frag.gameObject.GetComponent<Dissolve>();
							if (dissolve == null)
							{
								dissolve = frag.gameObject.AddComponent<Dissolve>();
							}

							dissolve.dissolveShader = decay.dissolveShader;
							dissolve.dissolvePattern = decay.dissolvePattern;
							dissolve.dissolveEmissionColor = decay.dissolveEmissionColor;
							dissolve.dissolveSpeed = decay.dissolveSpeed;
							dissolve.dissolveThickness = decay.dissolveThickness;
							dissolve.DissolveIt();
						}
					}

					Util.SetRendererRecursively(cachedTransform, false);
				}
				break;
		}
	}

	protected override void OnEnd()
	{
		base.OnEnd();

		if (gm != null)
		{
			gm.OnPlayerDie();
		}
	}

	public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
	{
		if (affect == null)
		{
			return;
		}

		// Sends a player-death report only when the killing affect is poison.
		Affect_Poison poison = affect as Affect_Poison;
		if (poison != null)
		{
			GameCore.SendPlayerDie("Poison");
		}
	}

	public void Revive()
	{
		if (hp.IsAlive == true)
		{
			return;
		}

		// Reset rebuilds the stats and re-enables input. The player then stays untargetable until
		// Targetable is invoked 2 seconds later.
		Reset();

		if (characterAnimation != null)
		{
			characterAnimation.Revive();
		}

		targetable = false;
		Invoke("Targetable", 2f);
	}

	public override void MakeStun(float hold_time)
	{
		if (hp.IsAlive == false)
		{
			return;
		}

		// A stun that is already scheduled for release is not extended: a new stun during it is
		// ignored.
		if (IsInvoking("ReleaseStun") == false)
		{
			characterAnimation.Stun();
			Invoke("ReleaseStun", hold_time);
		}
	}

	public override void ReleaseStun()
	{
		if (IsInvoking("ReleaseStun") == true)
		{
			CancelInvoke("ReleaseStun");
		}

		characterAnimation.ReleaseStun();
	}

	public override void StartSkillCoolTime(Command cmd)
	{
		if (playerHUD != null)
		{
			// The HUD always receives a fixed 30 as the cooldown, and the skill use is recorded
			// only when a HUD exists.
			playerHUD.PlayCooltime(cmd, 30f);
			gm.Recorder.OnUseSkill();
		}
	}

	public override void RecoverHP(float add)
	{
		// Healing and the potion use on the HUD happen only while gm.Recovery is above zero.
		if (gm.Recovery > 0)
		{
			playerHUD.UsePotion();
			base.RecoverHP(add);
		}
	}

	protected override bool OnBack_Hold(MoveController attacker)
	{
		bool success = base.OnBack_Hold(attacker);
		if (success)
		{
			if (characterAnimation != null)
			{
				characterAnimation.Back_Hold();
			}
			
			// Being held from behind locks input until OnBack_Release, which leaves it locked if
			// the player died during the hold.
			enableInput = false;

			return true;
		}

		return false;
	}

	protected override void OnBack_Release()
	{
		base.OnBack_Release();
		if (hp.IsAlive == false)
		{
			return;
		}
		enableInput = true;
	}

	protected override bool StartBack_Attack(MoveController target)
	{
		bool success = base.StartBack_Attack(target);
		if (success)
		{
			enableInput = false;

            gm.Recorder.OnBackAttack();
            return true;
		}

		return false;
	}

	public override void EndBack_Attack()
	{
		if (backAttackTo == null)
		{
			return;
		}

		base.EndBack_Attack();
		enableInput = true;
	}

	public override bool TryBackAttack()
	{
		if (partAttackTo != null)
		{
			return false;
		}

		if (IsBackAttacking == true)
		{
			return false;
		}

		MoveController tryTarget = FindBackAttackTarget();
		if (tryTarget != null)
		{
			return StartBack_Attack(tryTarget);
		}

		return false;
	}

	public void StartPart_Attack(BreakablePart breakable_part)
	{
		if (partAttackTo != null)
		{
			return;
		}
	
		partAttackTo = breakable_part;

		// The player is placed on the ground on the side where they stood, with the offset
		// flattened to the horizontal, so it is at most one unit, and turned to face the part.
		Vector3 dir = (cachedTransform.position - partAttackTo.transform.position).normalized;
		dir.y = 0f;
		cachedTransform.position = Util.GetGroundContact(partAttackTo.transform.position + dir * 1);
		cachedTransform.forward = -dir;
		characterAnimation.Part_Attack();
		enableInput = false;
		gm.Recorder.OnPartAttack();
	}

	public override void EndPart_Attack()
	{
		if (partAttackTo == null)
		{
			return;
		}

		// Ending a part attack always breaks the part and gives input back.
		partAttackTo.Broken();
		partAttackTo = null;
		enableInput = true;
	}

	public override void ZoomInCamera(float in_speed, float distance, float hold_time, float out_speed, bool focus_player)
	{
		if (cameraMan != null)
		{
			cameraMan.ZoomIn(in_speed, distance, hold_time, out_speed, focus_player);
		}
	}

	public override void OnPlayerSuccess()
	{
		ClearAffects();

		if (cameraMan != null)
		{
			cameraMan.Reset(this);
		}

		if (characterAnimation != null)
		{
			characterAnimation.Mission_Success();
		}
	}

	public override void OnPlayerFail()
	{
		if (hp.IsAlive == false)
		{
			return;
		}

		if (characterAnimation != null)
		{
			characterAnimation.Mission_Fail();
		}
	}

	public override int GetHostileLayers()
	{
		// Only the "player" layer has hostiles: nightmare, fallen and giant. Any other layer gets
		// 0.
		int hostileLayers = 0;

		string layerName = LayerMask.LayerToName(gameObject.layer);

		switch (layerName)
		{
			case "player":
				{
					hostileLayers = 1 << LayerMask.NameToLayer("nightmare");
					hostileLayers |= 1 << LayerMask.NameToLayer("fallen");
					hostileLayers |= 1 << LayerMask.NameToLayer("giant");
				}
				break;
		}

		return hostileLayers;
	}

	public void ClearBuff()
	{
		buffs.Clear();

		PlayerHUD.Instance.SetBuff(null);
	}

	public void SetBuff(SecureSDataSkill buff)
	{
		// SetBuff adds a buff once with a count of 1 and shows a toast only the first time, while
		// AddBuff stacks the count on each call. Both only refresh the HUD; the stats change on
		// the next SetAbility.
		if (!buffs.ContainsKey(buff))
		{
			PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Util.AppendString(new object[] { buff.Type, buff.Grade })));
			buffs.Add(buff, 1);
		}

		PlayerHUD.Instance.SetBuff(buffs);
	}

	public void AddBuff(SecureSDataSkill buff)
	{
		byte count = 0;
		if (buffs.TryGetValue(buff, out count))
			buffs[buff] = ++count;
		else
			buffs.Add(buff, ++count);

		PlayerHUD.Instance.SetBuff(buffs);
	}

	protected override void OnDestroy()
	{
		// Destroys the mesh and material of each child skinned renderer when the player is
		// destroyed, and clears both references.
		SkinnedMeshRenderer[] skinnedMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0, j = skinnedMeshes.Length; i < j; i++)
		{
			SkinnedMeshRenderer skinnedMesh = skinnedMeshes[i];
			Object.Destroy(skinnedMesh.sharedMesh);
			Object.Destroy(skinnedMesh.material);

			skinnedMesh.sharedMesh = null;
			skinnedMesh.material = null;
		}
	}

	public override void NotEnoughStamina()
	{
		if (PlayerHUD.Instance != null)
			PlayerHUD.Instance.HighlightST();
	}
}
