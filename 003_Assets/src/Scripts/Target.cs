/// <summary>
/// Action targeting: ToMe hits the creator itself, and ToEnemy detects hostiles.
/// </summary>
public enum Target
{
	ToEnemy,
	ToMe,
}
