//@brief Affect_Damage.abnormalDamage 인덱스
public enum AbnormalType
{
	None = -1,
	Stun = 0,
	Weak,
	Poison,
	Explosion,
}
