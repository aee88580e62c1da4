using System.Drawing;
using System.Text.RegularExpressions;

namespace System
{
	/// <summary>RTF helpers of the conversion of Garvetro 2 projects (Persistence.AccessToSQLiteConverter).</summary>
	public static partial class RtfUtility
	{
		static readonly Regex PictRegex = new Regex(@"\\pict(?![a-z])", RegexOptions.CultureInvariant);

		// A font-table entry that names one of the fonts Garvetro 2 wrote its texts in (its empty texts: Arial Unicode MS, Arial).
		static readonly Regex Garvetro2FontRegex = new Regex(@"(?<prefix>\\f\d+(?:\\[a-z]+-?\d*)*\s*)(?:Arial Unicode MS|Arial)(?<suffix>\s*;)", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

		/// <summary>True if the RTF holds a picture (a \pict group).</summary>
		public static bool ContainsRtfPict(this string rtf) => rtf != null && PictRegex.IsMatch(rtf);

		/// <summary>
		/// The RTF document alone: from its "{\rtf" to the brace that closes it. What an old database stored before or
		/// after it (padding, line ends) is dropped; text that is no RTF is returned as it is.
		/// </summary>
		public static string StripRtf(this string rtf)
		{
			if (string.IsNullOrEmpty(rtf)) return rtf;
			var start = rtf.IndexOf(@"{\rtf", StringComparison.Ordinal);
			if (start < 0) return rtf;
			var end = FindGroupEnd(rtf, start);
			return end < 0 ? rtf.Substring(start) : rtf.Substring(start, end - start + 1);
		}

		/// <summary>
		/// Puts the system's message-box font in place of the fonts that Garvetro 2 wrote into the font table (Arial Unicode MS,
		/// Arial); the converter does so where the message-box font is no longer Tahoma. <paramref name="foundForbiddenPhrases"/>
		/// tells whether the font table named one of them (and so whether the text changed).
		/// </summary>
		public static string ChangeFont(this string rtf, out bool foundForbiddenPhrases)
		{
			foundForbiddenPhrases = false;
			if (string.IsNullOrEmpty(rtf)) return rtf;
			var start = rtf.IndexOf(@"{\fonttbl", StringComparison.Ordinal);
			if (start < 0) return rtf;
			var end = FindGroupEnd(rtf, start);
			if (end < 0) return rtf;

			var fontTable = rtf.Substring(start, end - start + 1);
			var fontName = SystemFonts.MessageBoxFont.FontFamily.Name;
			var changed = Garvetro2FontRegex.Replace(fontTable, match => match.Groups["prefix"].Value + fontName + match.Groups["suffix"].Value);
			if (changed == fontTable) return rtf;

			foundForbiddenPhrases = true;
			return rtf.Substring(0, start) + changed + rtf.Substring(end + 1);
		}

		/// <summary>The index of the brace that closes the group opened at <paramref name="start"/>; -1 if it is not closed.</summary>
		static int FindGroupEnd(string rtf, int start)
		{
			var depth = 0;
			for (var i = start; i < rtf.Length; i++)
			{
				switch (rtf[i])
				{
					case '\\': i++; break; // an escaped \{, \} or \\
					case '{': depth++; break;
					case '}': if (--depth == 0) return i; break;
				}
			}
			return -1;
		}
	}
}
