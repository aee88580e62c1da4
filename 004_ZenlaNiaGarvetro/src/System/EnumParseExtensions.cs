namespace System
{
	internal static class EnumParseExtensions
	{
		/// <summary>Parses an enum member name (case-insensitive); false for null, empty or unknown names.</summary>
		public static bool TryParseEnum<T>(this string value, out T result) where T : struct
		{
			result = default(T);
			return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result);
		}
	}
}
