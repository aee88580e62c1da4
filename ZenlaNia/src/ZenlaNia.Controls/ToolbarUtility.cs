namespace ZenlaNia.Controls
{
	public static class ToolbarUtility
	{
		/// <summary>
		/// The text as a tool or list item shows it: an ampersand would mark the next letter as the access key, so it is doubled
		/// unless <paramref name="keepAccessKeys"/> is true.
		/// </summary>
		public static string ToToolbarString(this string text, bool keepAccessKeys = false)
		{
			if (string.IsNullOrEmpty(text) || keepAccessKeys) return text;
			return text.Replace("&", "&&");
		}
	}
}
