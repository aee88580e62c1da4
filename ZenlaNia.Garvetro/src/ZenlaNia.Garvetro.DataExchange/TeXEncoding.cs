using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Turns TeX accent commands and named letters of BibTeX records into Unicode, e.g. {\"a} and
	/// \"a into ä, \c{c} into ç, \ss into ß. Other commands are left for the caller.
	/// </summary>
	public class TeXEncoding
	{
		static readonly Dictionary<string, char> Accents = new Dictionary<string, char>
		{
			{ "`", '\u0300' }, { "'", '\u0301' }, { "^", '\u0302' }, { "~", '\u0303' }, { "=", '\u0304' },
			{ "u", '\u0306' }, { ".", '\u0307' }, { "\"", '\u0308' }, { "r", '\u030A' }, { "H", '\u030B' },
			{ "v", '\u030C' }, { "d", '\u0323' }, { "c", '\u0327' }, { "k", '\u0328' }, { "b", '\u0331' }
		};

		static readonly Dictionary<string, string> Letters = new Dictionary<string, string>
		{
			{ "ss", "ß" }, { "o", "ø" }, { "O", "Ø" }, { "aa", "å" }, { "AA", "Å" }, { "ae", "æ" }, { "AE", "Æ" },
			{ "oe", "œ" }, { "OE", "Œ" }, { "l", "ł" }, { "L", "Ł" }, { "i", "ı" }, { "j", "ȷ" }
		};

		// \"a, \"{a}, {\"a}, \'\i, \c{c}, \v c
		static readonly Regex AccentPattern = new Regex(@"\{?\\(?<cmd>[`'^~=.""]|[uvHrdckb](?=[\s{]))\s*(\{\s*)?\\?(?<base>[A-Za-z])(\s*\})?\}?");
		static readonly Regex LetterPattern = new Regex(@"\{?\\(?<cmd>ss|aa|AA|ae|AE|oe|OE|o|O|l|L|i|j)(?![A-Za-z])\s?\}?");
		static readonly Regex EscapePattern = new Regex(@"\\(?<ch>[&%$#_])");

		public string GetUnicodeString(string text)
		{
			if(string.IsNullOrEmpty(text)) return text;

			text = AccentPattern.Replace(text, m =>
			{
				var letter = m.Groups["base"].Value;
				return (letter + Accents[m.Groups["cmd"].Value]).Normalize(NormalizationForm.FormC);
			});
			text = LetterPattern.Replace(text, m => Letters[m.Groups["cmd"].Value]);
			text = EscapePattern.Replace(text, "${ch}");
			return text;
		}
	}
}
