//@brief Contains(value, ignoreCase) 오버로드 (CombineCharacter)
public static class StringExtension
{
	/// <summary>
	/// Does an ordinal search, case-folded when ignoreCase is true; an empty value returns true.
	/// </summary>
	public static bool Contains(this string source, string value, bool ignoreCase)
	{
		return source.IndexOf(value, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal) >= 0;
	}
}
