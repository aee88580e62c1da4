using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenlaNia.CitationStyles
{
	/// <summary>A number written in Arabic digits within a text, such as a page number.</summary>
	public class NumberInformation
	{
		static readonly Regex _numberRegex = new Regex(@"\d+", RegexOptions.CultureInvariant);

		NumberInformation(long number)
		{
			Number = number;
		}

		/// <summary>The value of the number.</summary>
		public long Number { get; }

		/// <summary>The numbers of the text in the order they stand, e.g. 12 and 3 for "12 (3)"; empty if it has none.</summary>
		public static List<NumberInformation> Matches(string text)
		{
			var result = new List<NumberInformation>();
			if (string.IsNullOrEmpty(text)) return result;
			foreach (Match match in _numberRegex.Matches(text))
			{
				if (long.TryParse(match.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var number)) result.Add(new NumberInformation(number));
			}
			return result;
		}
	}
}
