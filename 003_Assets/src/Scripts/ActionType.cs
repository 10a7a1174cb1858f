/// <summary>
/// Action kinds, passed to Affect.Init as the source action type.
/// </summary>
public enum ActionType
{
	None,
	normal,
	Body,
	Break,
	Back,
	Shot,
	Throw,
	Homming,
	Floor,
	Gesture,
	Enclose,
}
