/// <summary>
/// Item elements; ItemInformation shows a dash for None.
/// </summary>
public enum ElementType
{
	None = 0,
	Fire,
	Wind,
	Electronic,
	Darkness,
}
