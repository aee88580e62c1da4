/*
 * Captures the digits after an RTF \f control word as FootnoteTextFont, where that entry ends in
 * footnote text;}.
 */
namespace ZenlaNia.RegularExpressions
{
	using System.Text.RegularExpressions;

	public class FootnoteTextFontRegex: Regex
	{
		/// <summary>
		/// Excluding } keeps \f and footnote text;} inside the same brace group.
		/// </summary>
		public FootnoteTextFontRegex()
			: base("\u005c\u005cf(?<FootnoteTextFont>\u005cd+)[^\u005c}]+?footnote text;}", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline)
		{
		}
	}
}
