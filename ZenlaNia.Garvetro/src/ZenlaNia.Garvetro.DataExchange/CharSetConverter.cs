using System.Collections.Generic;
using System.Text;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Converts library character sets to Unicode. The text comes in with one char per byte (read
	/// as Latin-1). In ANSEL (Z39.47, the MARC-8 Latin set) and in MAB2 (ISO 5426) a diacritic is
	/// a byte before its base letter; in Unicode it follows it, so marks are held back until the
	/// next letter and the result is composed (NFC).
	/// </summary>
	public class CharSetConverter
	{
		/// <summary>
		/// Spacing bytes become one character in place. A byte found in neither table, such as
		/// plain ASCII, passes through unchanged.
		/// </summary>
		static readonly Dictionary<char, char> AnselSpacing = new Dictionary<char, char>
		{
			{ '\xA1', 'Ł' }, { '\xA2', 'Ø' }, { '\xA3', 'Đ' }, { '\xA4', 'Þ' }, { '\xA5', 'Æ' }, { '\xA6', 'Œ' },
			{ '\xA7', 'ʹ' }, { '\xA8', '·' }, { '\xA9', '♭' }, { '\xAA', '®' }, { '\xAB', '±' }, { '\xAC', 'Ơ' },
			{ '\xAD', 'Ư' }, { '\xAE', 'ʼ' }, { '\xB0', 'ʻ' }, { '\xB1', 'ł' }, { '\xB2', 'ø' }, { '\xB3', 'đ' },
			{ '\xB4', 'þ' }, { '\xB5', 'æ' }, { '\xB6', 'œ' }, { '\xB7', 'ʺ' }, { '\xB8', 'ı' }, { '\xB9', '£' },
			{ '\xBA', 'ð' }, { '\xBC', 'ơ' }, { '\xBD', 'ư' }, { '\xC0', '°' }, { '\xC1', 'ℓ' }, { '\xC2', '℗' },
			{ '\xC3', '©' }, { '\xC4', '♯' }, { '\xC5', '¿' }, { '\xC6', '¡' }, { '\xC7', 'ß' }, { '\xC8', '€' }
		};

		static readonly Dictionary<char, char> AnselCombining = new Dictionary<char, char>
		{
			{ '\xE0', '\u0309' }, { '\xE1', '\u0300' }, { '\xE2', '\u0301' }, { '\xE3', '\u0302' }, { '\xE4', '\u0303' },
			{ '\xE5', '\u0304' }, { '\xE6', '\u0306' }, { '\xE7', '\u0307' }, { '\xE8', '\u0308' }, { '\xE9', '\u030C' },
			{ '\xEA', '\u030A' }, { '\xEB', '\uFE20' }, { '\xEC', '\uFE21' }, { '\xED', '\u0315' }, { '\xEE', '\u030B' },
			{ '\xEF', '\u0310' }, { '\xF0', '\u0327' }, { '\xF1', '\u0328' }, { '\xF2', '\u0323' }, { '\xF3', '\u0324' },
			{ '\xF4', '\u0325' }, { '\xF5', '\u0333' }, { '\xF6', '\u0332' }, { '\xF7', '\u0326' }, { '\xF8', '\u031C' },
			{ '\xF9', '\u032E' }, { '\xFA', '\uFE22' }, { '\xFB', '\uFE23' }, { '\xFE', '\u0313' }
		};

		static readonly Dictionary<char, char> Mab2Spacing = new Dictionary<char, char>
		{
			{ '\xE1', 'Æ' }, { '\xE2', 'Đ' }, { '\xE8', 'Ł' }, { '\xE9', 'Ø' }, { '\xEA', 'Œ' }, { '\xEC', 'Þ' },
			{ '\xF1', 'æ' }, { '\xF2', 'đ' }, { '\xF3', 'ð' }, { '\xF5', 'ı' }, { '\xF8', 'ł' }, { '\xF9', 'ø' },
			{ '\xFA', 'œ' }, { '\xFB', 'ß' }, { '\xFC', 'þ' }
		};

		/// <summary>
		/// Both \xC8 and \xC9 give the same diaeresis, U+0308.
		/// </summary>
		static readonly Dictionary<char, char> Mab2Combining = new Dictionary<char, char>
		{
			{ '\xC1', '\u0300' }, { '\xC2', '\u0301' }, { '\xC3', '\u0302' }, { '\xC4', '\u0303' }, { '\xC5', '\u0304' },
			{ '\xC6', '\u0306' }, { '\xC7', '\u0307' }, { '\xC8', '\u0308' }, { '\xC9', '\u0308' }, { '\xCA', '\u030A' },
			{ '\xCD', '\u030B' }, { '\xCF', '\u030C' }, { '\xD0', '\u0327' }
		};

		public string ConvertFromAnselString(string text) => Convert(text, AnselSpacing, AnselCombining);

		public string ConvertFromMab2String(string text) => Convert(text, Mab2Spacing, Mab2Combining);

		static string Convert(string text, Dictionary<char, char> spacing, Dictionary<char, char> combining)
		{
			// Null and empty input are returned as they are.
			if(string.IsNullOrEmpty(text)) return text;
			var result = new StringBuilder(text.Length);
			var pending = new StringBuilder();
			foreach(var c in text)
			{
				// A mark is held back rather than written. Several marks in a row stay in input
				// order and all follow the next letter.
				if(combining.TryGetValue(c, out var mark))
				{
					pending.Append(mark);
					continue;
				}
				// With the ANSEL tables, "\xE2e" gives 'e' then U+0301, which FormC below merges
				// into 'é'.
				result.Append(spacing.TryGetValue(c, out var spaced) ? spaced : c);
				if(pending.Length > 0)
				{
					result.Append(pending);
					pending.Clear();
				}
			}
			// Marks at the end with no following letter are still kept, after the last character
			// written.
			result.Append(pending);
			// FormC merges a letter and mark only where a precomposed character exists. Other
			// pairs stay as separate sequences.
			return result.ToString().Normalize(NormalizationForm.FormC);
		}
	}
}
