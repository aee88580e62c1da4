using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZenlaNia.CitationStyles
{
	/// <summary>
	/// Orders page numbers as in a book: Roman numerals (the front matter) before Arabic numbers, each by value;
	/// any other text after them, alphabetically.
	/// </summary>
	public class PageNumberComparer : IComparer<string>
	{
		public static PageNumberComparer Default { get; } = new PageNumberComparer();

		public int Compare(string x, string y)
		{
			int kindX = GetValue(x, out var valueX);
			int kindY = GetValue(y, out var valueY);
			if (kindX != kindY) return kindX.CompareTo(kindY);
			if (kindX < 2)
			{
				int result = valueX.CompareTo(valueY);
				if (result != 0) return result;
			}
			return StringComparer.CurrentCultureIgnoreCase.Compare(x?.Trim() ?? string.Empty, y?.Trim() ?? string.Empty);
		}

		/// <summary>0 for a Roman numeral, 1 for Arabic digits, 2 for other text.</summary>
		static int GetValue(string text, out long value)
		{
			text = text?.Trim() ?? string.Empty;
			if (long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value)) return 1;
			value = RomanToNumber(text);
			return value > 0 ? 0 : 2;
		}

		/// <summary>The value of a Roman numeral in either case; 0 if the text is none.</summary>
		static long RomanToNumber(string text)
		{
			const string letters = "IVXLCDM";
			int[] values = { 1, 5, 10, 50, 100, 500, 1000 };
			long result = 0;
			int previous = 0;
			text = text.ToUpperInvariant();
			for (int i = text.Length - 1; i >= 0; i--)
			{
				int index = letters.IndexOf(text[i]);
				if (index < 0) return 0;
				int digit = values[index];
				if (digit < previous) result -= digit;
				else
				{
					result += digit;
					previous = digit;
				}
			}
			return result;
		}
	}
}
