using System.Text.RegularExpressions;

namespace System
{
	/// <summary>RTF helpers of the conversion of Garvetro 2 projects (Persistence.AccessToSQLiteConverter; its ChangeFont is ZenlaNia's).</summary>
	public static partial class RtfUtility
	{
		static readonly Regex PictRegex = new Regex(@"\\pict(?![a-z])", RegexOptions.CultureInvariant);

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
