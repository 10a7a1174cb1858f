/*
 * Sets up a single-hit breakable bomb whose stats come from the monster table entry at
 * monsterIndex, raised according to the local player's level. Reset loads abilities and at most
 * one action before the base reset builds the breakable hull, then makes the bomb untargetable and
 * puts its rigidbody to sleep. When it dies, the base class shatters the mesh and the bomb spawns
 * the first stored action that CreateAction can build, which here means an Enclose action.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class BombController : BreakableController
{
	/// <summary>
	/// Key into the monster table, read by SetAbility, SetActionDatas and the player-kill report.
	/// </summary>
	public int monsterIndex;

	protected override void Reset()
	{
		SetAbility();
		SetActionDatas();
		
		base.Reset();

		targetable = false;
		backAttackable = false;

		if (rigidbody != null) {
			rigidbody.Sleep();
		}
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
				// Bonuses grow linearly with player level: at level 10, attack and element power
				// each gain 400 and abnormal power gains 100.
				ability.AttackPower += level * 40;
				ability.ElementPower += level * 40;
				ability.AbnormalPower += level * 10;
			}
			if (hp != null) {
				// One hit point means any damage HP registers kills the bomb.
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
			List<SecureSDataAction> actions = SystemDataMgr.Instance.MonsterActionMgr.Find(name);
			if (actions != null) {
				foreach (var data in actions) {
					// The break keeps at most one action: the first whose name is not already
					// registered.
					if (!actionDatas.ContainsKey(data.Name)) {
						data.Init(GUID);
						actionDatas.Add(data.Name, data);
						break;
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

	public override ActionBase CreateAction(SecureSDataAction action_data)
	{
		Transform pa = characterAnimation.GetDummyObject(action_data.ProjectileName);
		if (pa != null) {
			// The copy spawns at the bomb's own position and rotation, then is reparented beside
			// the dummy it was cloned from.
			Transform t = Instantiate(pa, cachedTransform.position, cachedTransform.rotation) as Transform;
			if (t != null) {
				t.gameObject.SetActive(true);
			
				MoveController targetController = this.targetController;
		
				ActionBase act = null;

				switch (action_data.Type)
				{
				case ActionType.Enclose:
					t.parent = pa.parent;
					t.localScale = pa.localScale;
					act = t.gameObject.AddComponent<EncloseAction>();
					break;
				default:
					// Any action type other than Enclose produces no action.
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

	public override void OnDie(Affect_Damage affect)
	{
		base.OnDie(affect);

		// Tries each stored action in turn and stops at the first one CreateAction turns into an
		// action.
		foreach (var action_data in actionDatas.Values) {
			if (action_data != null) {
				var act = CreateAction(action_data);
				if (act != null) {
					break;
				}
			}
		}
	}

	public override void OnKillPlayer(PlayerController player, Affect_Damage affect)
	{
		if(player != null)
		{
			GameCore.SendPlayerDie(monsterIndex.ToString());
		}
	}	

	/// <summary>
	/// Maps a layer name to a case in GetHostileLayers; only the "breakable" layer is listed.
	/// </summary>
	static Dictionary<string, int> hostileLayerSwitch = new Dictionary<string, int>(1){
		{ "breakable", 0 }
	};
	public override int GetHostileLayers()
	{
		// On any unlisted layer the mask stays 0, so the bomb has no hostile layers; on
		// "breakable" it covers five layers.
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
