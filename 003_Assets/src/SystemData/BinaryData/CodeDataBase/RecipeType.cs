/// <summary>
/// Recipe kinds, with None as the zero default.
/// </summary>
public enum RecipeType
{
	None = 0,
	Item,
}
