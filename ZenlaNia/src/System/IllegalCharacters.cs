namespace System
{
	/// <summary>Groups of characters that <see cref="StringUtility.Clean(string, IllegalCharacters, bool, char[])"/> removes.</summary>
	[Flags]
	public enum IllegalCharacters
	{
		None = 0,
		/// <summary>Carriage returns (\r).</summary>
		R = 1,
		/// <summary>Line and paragraph breaks (\r, \n, U+2028, U+2029).</summary>
		LineBreaks = 2,
		/// <summary>Tabs.</summary>
		Tabs = 4,
		/// <summary>Characters no text may hold: control characters other than tab and line breaks, and the non-characters U+FFFE and U+FFFF.</summary>
		FixedChars = 8,
		/// <summary>Characters that a path may not hold.</summary>
		Path = 16,
		/// <summary>Characters that a file name may not hold (includes separators and wildcards).</summary>
		FileName = 32,
		/// <summary>Characters that the full path of a file may not hold: those of a path, the wildcards, and the fixed characters.</summary>
		FilePath = 64
	}
}
