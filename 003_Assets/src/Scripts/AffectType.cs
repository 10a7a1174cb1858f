/// <summary>
/// Affect kinds; ActionBase.CreateAffect picks the Affect subclass from these.
/// </summary>
public enum AffectType
{
	None,
	Damage,
	Explosion,
	Groggy,
	Stun,
	Weak,
	Poison,
	PowerUp,
	DefenseUp,
	Invincible,
}
