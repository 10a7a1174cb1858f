/*
 * Stationary cannon whose stats and actions come from the monster table entry at monsterIndex,
 * raised according to the local player's level. Reset looks for a SpotController child, makes it
 * the target and schedules Fire every fireDelay seconds; Fire does anything only after OpenFire
 * has been set to true. The cannon ignores damage and death, skips per-frame and physics updates,
 * and launches detached projectiles cloned from the dummy objects each action names.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CannonController : MoveController
{
	public int monsterIndex;

	/// <summary>
	/// Seconds between repeated Fire calls.
	/// </summary>
	public float fireDelay = 5;
	/// <summary>
	/// Gate read by Fire, cleared by each Reset and set only through OpenFire.
	/// </summary>
	private bool firing;
	private SpotController spot;

	/// <summary>
	/// Write-only switch that turns firing on or off.
	/// </summary>
	public bool OpenFire
	{
		set
		{
			firing = value;
		}
	}

	protected override void Init()
	{
		base.Init();
	
		if (cachedCollider) {
			cachedCollider.enabled = true;
		}
	}

	protected override void Reset()
	{
		SetAbility();
		SetActionDatas();

		if (characterAnimation != null) {
			characterAnimation.Reset();
		}

		targetable = false;
		backAttackable = false;

		// Without a SpotController child no target is set and Fire is never scheduled.
		spot = GetComponentInChildren<SpotController>();
		if (spot != null) {
			targetController = spot;
			// The first call is due at once, but firing is cleared just after, so Fire stays idle
			// until OpenFire is set.
			InvokeRepeating("Fire", 0, fireDelay);
		}
		firing = false;
	}

	protected override void SetAbility()
	{
		ability.Clear();
		SecureSDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
		if (data != null) {
			this.elementType = data.ElementType;
			this.abnormalType = data.AbnormalType;
			this.guardLevel = 0;
			
			ability.Init(data.Ability);

			if (Player.Instance != null) {
				level = Player.Instance.Level;
				// Half the bomb's rates: at level 10, attack and element power each gain 200 and
				// abnormal power gains 50.
				ability.AttackPower += level * 20;
				ability.ElementPower += level * 20;
				ability.AbnormalPower += level * 5;
			}
			if (hp != null) {
				hp.maxHealth = 1;
				hp.Reset();
			}
		}
	}

	protected override void SetActionDatas()
	{
		base.SetActionDatas();
		
		SecureSDataMonster mData = SystemDataMgr.Instance.MonsterMgr.Find(monsterIndex);
		if (mData != null) {
			string name = mData.Name;
			List<SecureSDataAction> actions= SystemDataMgr.Instance.MonsterActionMgr.Find(name);
			if (actions != null) {
				foreach (var data in actions) {
					// Unlike the bomb, every action not yet registered is added.
					if (!actionDatas.ContainsKey(data.Name)) {
						data.Init(GUID);
						actionDatas.Add(data.Name, data);
					}
				}
			}
		}

		SetAffects();
	}

	public override SecureSDataAffect GetAffect(string name)
	{
		return SystemDataMgr.Instance.MonsterAffectMgr.Find(name);
	}

	protected void Fire()
	{
		if (firing == false) {
			return;
		}
		
		// Fire only wakes the character animation; it creates no action itself.
		characterAnimation.WakeUp();
	}

	protected override void Update(){}

	protected override void FixedUpdate(){}

	/// <summary>
	/// Empty handlers: damage and death have no effect on the cannon.
	/// </summary>
	public override void OnDamage(Affect_Damage affect)
	{}

	public override void OnDie(Affect_Damage affect)
	{}

	public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
	{
		if(player != null)
		{
			GameCore.SendPlayerDie(monsterIndex.ToString());
		}
	}	

	public override ActionBase CreateAction(SecureSDataAction action_data)
	{
		Transform pa = characterAnimation.GetDummyObject(action_data.ProjectileName);
		if (pa != null) {
			// The clone starts at the dummy's own world position and rotation.
			Transform t = Instantiate(pa, pa.position, pa.rotation) as Transform;
			if (t != null) {
				t.gameObject.SetActive(true);
				
				MoveController targetController = this.targetController;
				
				ActionBase act = null;

				switch (action_data.Type)
				{
				case ActionType.Shot:
					// A null parent leaves the projectile in world space, so it moves
					// independently of the cannon.
					t.parent = null;
					t.localScale = pa.localScale;
					act = t.gameObject.AddComponent<ShotAction>();
					break;
				case ActionType.Throw:
					t.parent = null;
					t.localScale = pa.localScale;
					act = t.gameObject.AddComponent<ThrowAction>();
					break;
				case ActionType.Homming:
					t.parent = null;
					t.localScale = pa.localScale;
					act = t.gameObject.AddComponent<HommingAction>();
					break;
				case ActionType.Floor:
					t.parent = null;
					t.localScale = pa.localScale;
					act = t.gameObject.AddComponent<FloorAction>();
					break;
				default:
					// Any other action type produces no action.
					return null;
				}
				
				if (act != null) {
					act.Init(this, targetController, action_data);
				}
				
				return act;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Only the "wall" layer is listed; a cannon on any other layer gets an empty hostile mask.
	/// </summary>
	static Dictionary<string, int> hostileLayerSwitch = new Dictionary<string, int>(1){
		{ "wall", 0 }
	};
	public override int GetHostileLayers()
	{
		int mask = 0;
		string key = LayerMask.LayerToName(gameObject.layer);
		if (key != null){
			int val;
			if (hostileLayerSwitch.TryGetValue(key, out val)){
				switch (val)
				{
					case 0: 
						mask = 1 << LayerMask.NameToLayer("player");
						mask |= 1 << LayerMask.NameToLayer("nightmare");
						mask |= 1 << LayerMask.NameToLayer("fallen");
						mask |= 1 << LayerMask.NameToLayer("giant");
						mask |= 1 << LayerMask.NameToLayer("breakable");
						break;
				}
			}
		}
		return mask;
	}
}
