/// <summary>
/// Tribe values, with None as the first and default value.
/// </summary>
public enum Tribe
{
	None,
	Nightmare,
	Fallen,
	Giant,
}
