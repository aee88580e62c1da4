namespace System
{
	internal static class EnumParseExtensions
	{
		/// <summary>The extension form of <see cref="StringUtility.ParseEnum{T}"/>.</summary>
		public static T ParseEnum<T>(this string value) where T : struct => StringUtility.ParseEnum<T>(value);

		/// <summary>Parses an enum member name (case-insensitive); false for null, empty or unknown names.</summary>
		public static bool TryParseEnum<T>(this string value, out T result) where T : struct
		{
			result = default(T);
			return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result);
		}
	}
}
