namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>What joins the parts of a file name built from a reference's values.</summary>
	public enum FileNameSeparator
	{
		None,
		Dash,
		Underline,
		Period,
		Comma
	}

	/// <summary>Which end of a too long file name is cut.</summary>
	public enum FileNameTrimType
	{
		None,
		FromStart,
		FromEnd
	}

	public static class FileNameSeparatorExtension
	{
		/// <summary>The text that the separator stands for (" - ", "_", ".", ", " or nothing).</summary>
		public static string ToStringSeparator(this FileNameSeparator separator)
		{
			switch (separator)
			{
				case FileNameSeparator.Dash: return " - ";
				case FileNameSeparator.Underline: return "_";
				case FileNameSeparator.Period: return ".";
				case FileNameSeparator.Comma: return ", ";
				default: return string.Empty;
			}
		}
	}
}
