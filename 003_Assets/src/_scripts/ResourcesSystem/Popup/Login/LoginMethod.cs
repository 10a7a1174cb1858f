/// <summary>
/// Login choices packed into one byte; None is zero.
/// </summary>
public enum LoginMethod : byte
{
	None = 0,
	Device,
	SNS,
}
