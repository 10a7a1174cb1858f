/*
 * Turns a monster controller into a named ally: SetCharacterInfo stores a name and level, and
 * SetAbility applies them with the friend flag and the player layer.
 */
using UnityEngine;

// a monster-type ally escorted by the player (ActorSpawner)
public class ActorController : MonsterController
{
	private string actor_name = string.Empty;
	private int actor_level = 1;

	public string Actor_Name { get { return actor_name; } }

	public void SetCharacterInfo(string name, int lv)
	{
		actor_name = name;
		actor_level = lv;
	}

	/// <summary>
	/// actor_level reaches level only in this override, so SetCharacterInfo must run before
	/// SetAbility for lv to apply.
	/// </summary>
	protected override void SetAbility()
	{
		base.SetAbility();

		isFriend = true;
		level = actor_level;
		gameObject.layer = LayerMask.NameToLayer("player");
	}

	public override void OnSpawned()
	{
		base.OnSpawned();

		if (playerHUD != null)
			playerHUD.InitHP(this);
	}

	public override int GetHostileLayers()
	{
		return 1 << LayerMask.NameToLayer("nightmare") | 1 << LayerMask.NameToLayer("fallen") | 1 << LayerMask.NameToLayer("giant");
	}
}
