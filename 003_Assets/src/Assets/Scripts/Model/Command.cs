public enum Command
{
	None = -1,
	Run,
	Guard,
	Evade,
	ForwardStep,
	BackStep,
	LeftStep,
	RightStep,
	Parallel,
	WideShield,
	Skill1,
	Skill2,
	UsePortion,
	BackAttack1,
	BackAttack2,
	CustomState,
}
