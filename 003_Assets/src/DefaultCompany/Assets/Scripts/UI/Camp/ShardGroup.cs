/// <summary>
/// Shard categories, with None as the default zero value.
/// </summary>
public enum ShardGroup
{
	None = 0,
	Offensive,
	Defensive,
	Assisted,
}
