/// <summary>
/// Destruction kinds; Explosive uses blowForce for Blast and cutForce for the others.
/// </summary>
public enum DestructionType
{
	None,
	Cut,
	Blow,
	Blast,
}
