/*
 * Drives a pooled monster. On spawn it reloads stats, resistances and actions from the monster
 * tables keyed by monsterIndex, and it registers itself with the game manager as an enemy or a
 * friend. Each frame it moves its CharacterController either by the NavMeshAgent's velocity or by
 * an explicit speed. DetectDistance doubles as combat state: it holds a squared detection range
 * while idle, float.MaxValue in combat and 0 after combat ends, and target search, targetability
 * and damage handling all read it. Damage, stun, death and back-attack events are passed on in a
 * fixed order to the animation, the BehaviorTree, the spawner and the HUD.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

// HP, Statusが必須
[RequireComponent( typeof( Status ) )]
[RequireComponent( typeof( CharacterController ) )]
[RequireComponent( typeof( HP ) )]
public class MonsterController : MoveController
{
	/// <summary>
	/// Detection range in world units as set in the inspector. Awake squares it, so at run time it
	/// is compared against sqrMagnitude values. Example: 10 becomes 100, and a target 8 units away
	/// (64) is inside.
	/// </summary>
	public float DetectDistance;
	/// <summary>
	/// Squared range saved in Awake. Reset copies it back into DetectDistance, replacing the
	/// float.MaxValue or 0 that StartCombat or EndCombat left there.
	/// </summary>
	float detectDistance;
	public bool enableBackAttackLoop;

	protected BehaviorTree behaviorTree;

	protected int monsterIndex;
	protected bool isFriend;

	// 行動パラメーター
	public float speedRun		= 1;
	public float speedWalk		= 0.5f;
	public float speedForwardStep = 0.5f;
	public float speedBackStep	= 0.5f;
	public float speedLeftStep	= 0.5f;
	public float speedRightStep	= 0.5f;
	
	public string custom_state_name	= string.Empty;
	
	// 行動専用プロパティ
	public bool enableChase		= true;
	public bool enableWeaving	= true;
	public bool enableAttack	= true;
	public bool enableFlee		= true;
	
	public GameObject[] patrolPoints { get; private set; }
	public BehaviorDesigner.Runtime.Tasks.MoveInfo lastMoveInfo	= new BehaviorDesigner.Runtime.Tasks.MoveInfo();
	
	public UnityEngine.NavMeshAgent naviAgent { get; private set; }

	// 移動速度の補正値
	protected float moveCapacity = 1;
	
	protected Tribe tribe = Tribe.None;
	
	/// <summary>
	/// Follow-up commands for AttackTo, stored as the int values of Command and ended by
	/// Command.None. Stop and each AttackTo call clear it.
	/// </summary>
	public Queue<int> commandQueue = new Queue<int>();

	public int MonsterIndex
	{
		get { return monsterIndex; }
		set { monsterIndex = value; }
	}

	public bool IsFriend
	{
		get { return isFriend; }
		set { isFriend = value; }
	}
	
	public Tribe Tribe
	{
		get { return tribe; }
	}

	protected override void Awake()
	{
		// Init runs first so the components are cached. The squaring happens once, here; Reset
		// restores the saved squared value instead of squaring again.
		Init();
		
		// 判定距離を二乗距離に加工（計算負荷軽減）
		DetectDistance *= DetectDistance;
		detectDistance = DetectDistance;
	}

	// Use this for initialization
	protected override void Start ()
	{		
	}
	
	protected override void Init ()
	{
		base.Init();

		behaviorTree = GetComponent<BehaviorTree>();

		if( behaviorTree != null )
		{
			// Initialised here but left paused; StartCombat is what resumes it.
			behaviorTree.Init();
						
			// ビヘイビアツリーは自動で実行しない
			behaviorTree.pauseBehavior( false );
		}
		
		naviAgent = GetComponent<UnityEngine.NavMeshAgent>();
		
		if( characterController != null )
		{
			// キャラクター同士の反発
			characterController.stepOffset = 0;
		}
	}

	protected override void Reset()
	{
		// Runs on each spawn through OnSpawned. It restores the tag and the squared detection
		// range, clears the patrol points and registers with the game manager in the list that
		// matches isFriend; OnDespawned removes it from that same list.
		this.gameObject.tag	= "Monster";
		
		behaviorTree.Reset();

		base.Reset();

		DetectDistance = detectDistance;

		patrolPoints = null;

		if( gm != null )
		{
			// 登録する
			if( isFriend )
			{
				gm.RegisterPlayer( this );
			}
			else
			{
				gm.RegisterEnemy( this );
			}
		}
	}

	protected override void SetSkinMaterial()
	{
		if( gm == null )
		{
			return;
		}

		GameMgr.SkinMaterial gm_skin	= gm.monsterMaterial;

		Renderer[] renderers	= GetComponentsInChildren<Renderer>();

		foreach( Renderer renderer in renderers )
		{
			// Disabled renderers keep their materials, and only properties that the material's
			// shader declares are set.
			if( !renderer.enabled )
			{
				continue;
			}
			
			if( renderer.material.HasProperty("_ReflectColor")		==	true )
			{
				renderer.material.SetColor(		"_ReflectColor",	gm_skin.reflectionColor );
			}
			if( renderer.material.HasProperty("_Intensity")		==	true )
			{
				renderer.material.SetFloat(		"_Intensity",		gm_skin.intensity );
			}
		}
	}

	public virtual void OnSpawned()
	{
		// An index of 0 or less means no monster data is assigned (OnDespawned sets it to 0), so
		// the instance is neither reset nor registered.
		if( monsterIndex <= 0 )
		{
			return;
		}
		
		Reset();
	}
	
	public void OnDespawned()
	{
		if( gm != null )
		{
			// 登録を解除する
			if( isFriend )
			{
				gm.RemovePlayer( this );
			}
			else
			{
				gm.RemoveEnemy( this );
			}
		}

		// After unregistering, movement and the command queue are stopped, combat state and the
		// target are dropped and the tree is paused, so a reused instance starts idle.
		Stop();
		EndCombat();
		ClearTargetController();
		behaviorTree.pauseBehavior( false );
		patrolPoints = null;
		monsterIndex = 0;
	}

	protected override void OnDestroy()
	{
		// Destroying the object runs the same teardown as despawning.
		OnDespawned();
	}

	protected override void SetAbility()
	{
		base.SetAbility();
		
		// Stats come from the monster table entry for monsterIndex; with no entry, only the base
		// abilities apply.
		SecureSDataMonster monster_ds = SystemDataMgr.Instance.MonsterMgr.Find( monsterIndex );
		if(  monster_ds != null )
		{
			isFriend			= false;
			level				= monster_ds.Level;
			tribe				= monster_ds.Tribe;
			
			// Only these three tribes change the layer. Any other tribe keeps the current layer,
			// which GetHostileLayers then maps to no hostile layers.
			switch( monster_ds.Tribe )
			{
				case Tribe.Nightmare:
					this.gameObject.layer	=	LayerMask.NameToLayer( "nightmare" );
					break;
				case Tribe.Fallen:		
					this.gameObject.layer	=	LayerMask.NameToLayer( "fallen" );
					break;
				case Tribe.Giant:		
					this.gameObject.layer	=	LayerMask.NameToLayer( "giant" );
					break;
			}
			
			elementType			= monster_ds.ElementType;
			abnormalType		= monster_ds.AbnormalType;
			guardLevel			= monster_ds.GuardLevel;
			// Any positive table value enables back attacks; 0 or a negative value disables them.
			backAttackable		= monster_ds.BackAttackable <= 0 ? false : true ;
			ability.Init( monster_ds.Ability );

			if( hp != null )
			{
				// maxHealth is set before hp.Reset so that the reset sees the new maximum.
				hp.maxHealth	= monster_ds.MaxHP;
				hp.Reset();
			}

			if( status != null )
			{
				status.MaxGroggy = monster_ds.GroggyResist;
				status.SetGroggyAffect( GetAffect( monster_ds.GroggyAffect ) );

				// Each abnormal type that the Status provides gets its resistance threshold and
				// affect from the table; types it lacks are skipped.
				Abnormal stun = status.GetAbnormal( AbnormalType.Stun );
				if( stun != null )
				{
					stun.maxValue = monster_ds.StunResist;
					stun.SetAffectData( GetAffect( monster_ds.StunAffect ) );
				}
				
				Abnormal weak = status.GetAbnormal( AbnormalType.Weak );
				if( weak != null )
				{
					weak.maxValue = monster_ds.WeakResist;
					weak.SetAffectData( GetAffect( monster_ds.WeakAffect ) );
				}
				
				Abnormal poison = status.GetAbnormal( AbnormalType.Poison );
				if( poison != null )
				{
					poison.maxValue = monster_ds.PoisonResist;
					poison.SetAffectData( GetAffect( monster_ds.PoisonAffect ) );
				}

				Abnormal explosion = status.GetAbnormal( AbnormalType.Explosion );
				if( explosion != null )
				{
					explosion.maxValue = monster_ds.ExplosionResist;
					explosion.SetAffectData( GetAffect( monster_ds.ExplosionAffect ) );
				}
					
				// Runs only after all the thresholds above are set.
				status.Reset();
			}
		}
	}
	
	protected override void SetActionDatas()
	{
		base.SetActionDatas();

		SecureSDataMonster monster_ds = SystemDataMgr.Instance.MonsterMgr.Find( monsterIndex );
		if( monster_ds != null )
		{
			string monster_name = monster_ds.Name;
			var lp_actions = SystemDataMgr.Instance.MonsterActionMgr.Find( monster_name );

			if( lp_actions != null )
			{
				foreach( var data in lp_actions )
				{
					// Names already in actionDatas, including those added by the base class, are
					// kept, so a duplicate table entry is ignored. Each added entry is bound to
					// this character's GUID first.
					if( !actionDatas.ContainsKey( data.Name ) )
					{
						data.Init( GUID );
						actionDatas.Add( data.Name, data );
					}
				}
			}
		}

		// Affects are set even when no monster data or action list was found.
		SetAffects();
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();

		// A dead monster stops moving, but base.Update still runs.
		if( !hp.IsAlive ) return;

        // 移動処理
		if( characterController != null )
		{
			// Zero speed hands movement to the NavMeshAgent, whose velocity is applied through the
			// CharacterController. Otherwise the explicit speed is used with a fixed 9.8 downward
			// component added each frame: speed (0,0,2) moves by (0,-9.8,2) times deltaTime.
			if( speed == Vector3.zero )
			{
				Vector3 naviVelocity = naviAgent.velocity;
				characterController.Move( naviVelocity * Time.deltaTime );
			}
			else
			{
				Vector3 velocity = speed;
				
				velocity.y -= 9.8f;
				characterController.Move( velocity * Time.deltaTime );
			}
		}
    }

	protected override void CheckGround()
	{
		base.CheckGround();

		// float.MaxValue marks that no fall is in progress. A drop of more than 0.3 units kills
		// the monster; for example, starting at y 5.0 and now at 4.6 is a distance of 0.4.
		if( startFallingHeight != float.MaxValue )
		{	
			float fallingDist	= Mathf.Abs( startFallingHeight - cachedTransform.position.y );

			if( fallingDist > 0.3f )
			{
				hp.KillMySelf();
			}
		}
	}
	
	// もっとも近いターゲットを探す
	public override bool SearchTargetController()
	{
		if( !hp.IsAlive ) return false;
		if( gm == null ) return false;
		
		// An existing target is kept while it stays targetable. If it is not, the target is
		// cleared and this call returns false without searching again.
		if( targetController != null )
		{
			// ターゲットできるかチェック
			if( !targetController.IsTargetable() )
			{
				ClearTargetController();
				return false;
			}
		
			return true;
		}
		
		MoveController nearestTarget_ctrl	= null;
		float shortestDistance				= DetectDistance;
		
		 // Only layers hostile to this monster's tribe are queried; a layer outside the three
		 // tribes gives mask 0 and finds no colliders.
		 int hostileLayers = this.GetHostileLayers();

		// 検索サークルに入っている全てのタグを対象に調べ、最も近くにいるキャラだけをターゲットとする
		Collider nearestTarget_collider = System.Linq.Enumerable.FirstOrDefault(
		                                              System.Linq.Enumerable.OrderBy(
		                                              System.Linq.Enumerable.Where( UnityEngine.Physics.OverlapSphere( this.cachedTransform.position, DetectDistance, hostileLayers ),
		                                              ( x => { var c = x.GetComponent( typeof( MoveController ) ) as MoveController; return c != null && c.HP.IsAlive; } ) )
		                                              , 
		                                              ( x => ( x.transform.position - this.cachedTransform.position ).sqrMagnitude )));
		// 敵なら記憶する
		if( nearestTarget_collider != null )
		{
			// The nearest living MoveController is accepted only if its squared distance is below
			// DetectDistance. A stored 100 (a range of 10) admits a target at 8 units (64) but not
			// one at 11 (121). In combat DetectDistance is float.MaxValue, so any found target
			// passes.
			var target_ctrl = nearestTarget_collider.GetComponent( typeof( MoveController ) ) as MoveController;
			if( target_ctrl != null && target_ctrl.HP.IsAlive )
			{
				float distance	= (cachedTransform.position - target_ctrl.CachedTransform.position).sqrMagnitude;
				if( distance < shortestDistance )
				{
					shortestDistance	= distance;
					nearestTarget_ctrl	= target_ctrl;
				}
			}
		}

		if( nearestTarget_ctrl != null )
		{
			SetTargetController( nearestTarget_ctrl );
			return true;
		}

		return false;
	}
	
	public override bool IsTargetable()
	{
		// A DetectDistance of 0 is the state EndCombat leaves, and a monster in that state cannot
		// be targeted.
		if( DetectDistance == 0 )
		{
			return false;
		}

		return base.IsTargetable();
	}

	// 近くにいるプレイヤーを探す（絶対一人は存在する事を前提とする）
	public PlayerController SearchPlayer()
	{
		// Uses a sphere of radius float.MaxValue and returns the first living player in collider
		// order, not the nearest one, or null if there is none.
		int playerLayer					= LayerMask.NameToLayer( "player" );

		Collider[] cols					= Physics.OverlapSphere( cachedTransform.position, float.MaxValue, 1 << playerLayer );
		foreach( Collider col in cols )
		{
			var playerController		= col.GetComponent<PlayerController>();
			if( playerController != null && playerController.HP.IsAlive )
			{
				return playerController;
			}
		}
	
		return null;
	}

	// プレイヤー目線を合わせる
	public bool GazeTargetPlayer()
	{
		if( targetController == null ) return false;
		
		// LookRotation uses the full 3D offset, so a height difference also tilts the monster.
		cachedTransform.rotation = Quaternion.LookRotation( targetController.transform.position - cachedTransform.position );
		return true;
	}

	public float GetTargetDistance()
	{
		// Returns float.MaxValue when there is no target, so any range comparison fails.
		if( targetController == null ) return float.MaxValue;
		return Util.GetDistanceBetweenController( this, targetController );
	}

	public void MoveTo( Vector3 pos, 
						Vector2 runAni, 
						float naviSpeed = 1, 
						float CommandSpeed = 1 , 
						bool isUpdateRotion = true, 
						Command otherMotion = Command.None )
	{
		// Agent speed is scaled by moveCapacity, so naviSpeed 2 with moveCapacity 0.5 gives 1. The
		// animation gets a forward command scaled by CommandSpeed, plus the run blend target.
		NaviStart( pos, naviSpeed * moveCapacity, isUpdateRotion );
		SetCommand( Vector3.forward * CommandSpeed, otherMotion );

		((MonsterAnimation)characterAnimation).runAniTo		= runAni;
	}

	public void AttackTo( Command[] cmds, 
						  Vector3? pos = null, 
						  float speed = 0, 
						  bool isUpdateRotion = true )
	{
		if( pos.HasValue )
		{
			NaviStart( pos.Value, speed, isUpdateRotion );
		}
		
		// cmds[0] is issued now, and the rest are queued as ints with a trailing Command.None.
		// Example: [A, B, C] issues A and queues B, C, None, while a single command queues only
		// None. cmds needs at least one element.
		Command queue_cmd	= Command.None;
		commandQueue.Clear();

		if( cmds.Length > 1 )
		{
			for( int i = 1; i < cmds.Length; ++i )
			{
				queue_cmd	= cmds[i];
				commandQueue.Enqueue( queue_cmd.Parse<int>() );
			}
		}
		
		queue_cmd			= Command.None;
		commandQueue.Enqueue( queue_cmd.Parse<int>() );
		
		SetCommand( Vector3.zero, cmds[0] );
	}
	
	private void NaviStart( Vector3 pos, float speed, bool isUpdateRotion )
	{
		// Without an agent this does nothing. The agent is re-enabled here because OnDamage
		// disables it for hit reactions.
		if( naviAgent == null ) return;
	
		naviAgent.enabled						= true;
		naviAgent.destination					= pos;
		naviAgent.speed							= speed;
		naviAgent.updateRotation				= isUpdateRotion;
		
		naviAgent.Resume();
	}	

	public void Stop( bool isUseStopCommand = true )
	{
		// Resets the local rotation of the first child, so the object needs at least one child.
		cachedTransform.GetChild(0).localRotation	= Quaternion.identity;

		// Animation commands are sent only when an Animator exists among the children. With
		// isUseStopCommand false the current command is kept, but the run blend is still zeroed.
		if( GetComponentInChildren<Animator>() != null )
		{
			if( isUseStopCommand )
			{
				SetCommand( Vector3.zero, Command.None );
			}
			((MonsterAnimation)characterAnimation).runAniTo				= Vector2.zero;
		}
		Move( Vector3.zero );
		
		if( naviAgent == null ) return;

		// With a complete path, the destination is moved to the current position before stopping,
		// and rotation control is taken back from the agent.
		if( naviAgent.pathStatus == NavMeshPathStatus.PathComplete )
			naviAgent.destination					= transform.position;

		naviAgent.Stop();
		naviAgent.updateRotation		= false;
		
		commandQueue.Clear();
	}
	
	public override void SetCommand( Vector3 move_input, Command cmd )
	{
		// Commands are ignored while this monster performs a back attack or is dead.
		if( IsBackAttacking ) return;
		
		if( !hp.IsAlive )
		{
			return;
		}
		
		characterAnimation.SetCommand( move_input, cmd );
	}

	public virtual void StartCombat()
	{
		// float.MaxValue makes every squared distance pass the range check in
		// SearchTargetController.
		DetectDistance = float.MaxValue;
		behaviorTree.resumeBehavior( true );

		if( spawner != null )
		{
			spawner.OnStartCombat();
		}
	}
	
	public void EndCombat()
	{
		// 0 makes IsTargetable false and lets the next call to OnDamage start combat again.
		DetectDistance = 0;
	}
	
	public override SecureSDataAffect GetAffect( string name )
	{
		return SystemDataMgr.Instance.MonsterAffectMgr.Find( name );
	}

	public override int TryGuard( MoveController attacker )
	{
		// Vector3.Angle gives 0 to 180 degrees between the attacker-to-self direction and forward.
		// An attacker straight ahead gives 180, so the guard holds when the angle exceeds
		// guardAngle. The result is the guard level plus any AddGuardLevel skill, and 0 means no
		// guard.
		if( characterAnimation.IsGuarding() )
		{
			Vector3 relative		= cachedTransform.position - attacker.transform.position;
			
			float angle				= Vector3.Angle( relative , cachedTransform.forward );
			if( Mathf.Abs( angle ) > guardAngle )
			{
				return this.guardLevel + (int)ability.GetSkillValue( SkillType.AddGuardLevel );
			}
		}
		
		return 0;
	}
	
	public override void OnDamage( Affect_Damage affect )
	{
		// No damage is taken while this monster is back-attacking someone.
		if( backAttackTo != null )
		{
			return;
		}
		
		// 背後攻撃を受けている間は、その攻撃者以外からのダメージを受けない
		if( backAttackBy != null )
		{
			if( affect.Creator != backAttackBy )
			{
				return;
			}
		}

		// 無敵中はダメージを受けない
		if( characterAnimation.IsUntouchable() )
		{
			return;
		}

		// Combat starts before the knockdown check, so even a hit ignored during knockdown wakes
		// an idle monster.
		if( DetectDistance == 0 )
		{
			StartCombat();
		}

		// ダウン時は吹っ飛びの軽減のみ受けられるようにする
		if( ( affect.GetDestructionType() != DestructionType.Blast )	&&
			( affect.GetActionType() != ActionType.Back  )				&&
			characterAnimation.IsKnockdown()							)
		{
			return;
		}
		
		// 他の人への通知が必要な処理はHPクラス以前で
		if( affect.Creator != null )
		{
			affect.Creator.OnHit( affect );
		}

		// HP削る処理をいれる
		if( hp != null )
		{
			hp.OnDamage( affect, gm.IsSuspend );
		}

		// The spawner sees the normalized HP after the damage, including on the killing hit.
		if( spawner != null )
		{
			spawner.OnDamage( hp.NormalizedHP );
		}
		
		// A killing hit stops here, so there is no HUD update, hit reaction or status processing.
		if( !hp.IsAlive )
		{
			return;
		}
		
		// ダメージを与えた場合はヒットマーカーを表示する
		if( playerHUD != null &&
			affect.GetPhysicalDamage() > 0 )
		{
			playerHUD.UpdateHP( this, affect );
		}

		// The agent is disabled so it does not move the monster during the hit reaction; NaviStart
		// enables it again. Only hits with strength above 0, or explosions, reach the behavior
		// tree.
		if( IsHittableState( affect ) )
		{
			naviAgent.enabled	= false;

			characterAnimation.Hit(	affect.GetHitDirection(),
									affect.GetStrength(),
									affect.GetGuardLevel(),
									affect.GetAffectType() == AffectType.Explosion,
									backAttackBy != null );

			if( affect.GetStrength() > 0 ||
				affect.GetAffectType() == AffectType.Explosion )
			{
				behaviorTree.OnDamage( affect );
			}
		}

		// 各状態異常の処理
		if( status != null )
		{
			// Status processing runs last, and it also runs when a groggy monster skipped the hit
			// reaction.
			status.OnDamage( affect );
		}
	}
	
	protected virtual bool IsHittableState( Affect_Damage affect )
	{
		// A groggy monster still takes damage and status effects but gets no hit reaction; without
		// a Status it always reacts.
		if( status == null )
		{
			return true;
		}
		
		return !status.IsGroggy;
	}
	
	public override void Encounter()
	{
		base.Encounter();
		
		characterAnimation.Encounter();
		behaviorTree.OnEncounter();
	}

	public override void Wait()
	{
		characterAnimation.WaitMotion();
		behaviorTree.OnWaitStart();
	}
	
	public override void Patrol( GameObject[] patrol_points )
	{
		this.patrolPoints	= patrol_points;
	}
	
	public override void MakeStun( float hold_time )
	{
		if( !hp.IsAlive )
		{
			return;
		}
		
		ClearAniActions();
		
		characterAnimation.Stun();
		behaviorTree.OnStun( hold_time );
	}
	
	public override void ReleaseStun()
	{
		characterAnimation.ReleaseStun();
	}

	public override void OnDie( Affect_Damage affect )
	{
		// 戦闘終了
		EndCombat();
		
		backAttackTo	= null;
		behaviorTree.OnDie( affect );
		
		base.OnDie( affect );
		
		if( spawner != null )
		{
			// A null affect is reported to the spawner as OnDie and any other as OnSpawnedDie.
			// Only deaths with an affect are recorded as kills, and only for enemy monsters with a
			// positive index.
			if( affect == null )
			{
				spawner.OnDie();
			}
			else
			{
				spawner.OnSpawnedDie();
			}
		}

		if( playerHUD != null )
		{
			playerHUD.RemoveHP( this );
		}
		
		// 行動記録
		if( affect != null && gm != null )
		{
			if( !isFriend && monsterIndex > 0 )
			{
				gm.Recorder.AddKillMonster( monsterIndex );
			}
		}
	}
	
	protected override void OnEnd()
	{
		this.gameObject.tag	= "Monster";
		
		base.OnEnd();
	}

	// プレイヤーを倒した時
	public override void OnKillPlayer( PlayerController player, Affect_Damage affect )
	{
		// 自身が敵である
		if( !isFriend )
		{
			// 相手がプレイヤーである
			if( player != null )
			{
				// Reported as the monster index in text form, and only by enemy monsters.
				GameCore.SendPlayerDie( monsterIndex.ToString() );
			}
		}
	}

	public void WakeUp()
	{
		ClearAniActions();
		
		characterAnimation.WakeUp();
	}

	// 背後チャージものをする時（バックアタックされる時ではない）
	protected override bool OnBack_Hold( MoveController attacker )
	{
		// 成功
		if( base.OnBack_Hold( attacker ) )
		{
			// On a successful hold, the animation and the tree are told before the back attack is
			// sent with the monster index.
			characterAnimation.Back_Hold();
			behaviorTree.OnBack_Hold();
			
			// バックアタック開始を通知する
			GameCore.SendBackAttack( monsterIndex );

			return true;
		}
		
		return false;
	}
	
	protected override void OnBack_Release()
	{
		base.OnBack_Release();

		// 死んでいたらやらない（バックアタック能力取得直後に先に死んでた時に起こるバグ対策）
		if( !hp.IsAlive )
		{
			// The base release has already run; only the behavior tree notification is skipped.
			return;
		}
		
		behaviorTree.OnBack_Release();
	}
	
	protected override bool StartBack_Attack( MoveController target )
	{
		if( base.StartBack_Attack( target ) )
		{
			behaviorTree.OnBack_Attack();

			return true;
		}
		
		return false;
	}
	
	public override void EndBack_Attack()
	{
		// Does nothing unless a back attack is in progress. The tree is told before
		// base.EndBack_Attack runs.
		if( backAttackTo == null )
		{
			return;
		}
		
		behaviorTree.OnBack_EndAttack();
		base.EndBack_Attack();
	}

	// プレイヤーが成功モーション後対策
	public override void OnPlayerSuccess()
	{
		if( hp != null )
		{
			hp.KillMySelf(false);
		}
	}

	public override int GetHostileLayers()
	{
		// Builds a bitmask of the player layer and the other two tribe layers. On "fallen", for
		// example, it sets the bits for player, nightmare and giant; any other layer returns 0.
		int hostileLayers = 0;
		switch( LayerMask.LayerToName( gameObject.layer ) )
		{
			case "nightmare": hostileLayers = 1 << LayerMask.NameToLayer( "player" ) | 1 << LayerMask.NameToLayer( "fallen" )  | 1 << LayerMask.NameToLayer( "giant" ) ; break;
			case "fallen":    hostileLayers = 1 << LayerMask.NameToLayer( "player" ) | 1 << LayerMask.NameToLayer( "nightmare" ) | 1 << LayerMask.NameToLayer( "giant" ) ; break;
			case "giant":     hostileLayers = 1 << LayerMask.NameToLayer( "player" ) | 1 << LayerMask.NameToLayer( "nightmare" ) | 1 << LayerMask.NameToLayer( "fallen" )  ; break;
		}
		return hostileLayers;
	}
}
