using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro
{
	/// <summary>Dates as users and other programs write them.</summary>
	public static class DateTimeInformation
	{
		static readonly Regex YearOnly = new Regex(@"^\d{4}$", RegexOptions.CultureInvariant);

		/// <summary>
		/// Reads a date: a year alone ("1924", as 1 January), a date in the user's culture ("12.3.1924") or in the
		/// invariant or ISO form ("1924-03-12"). False for other text (e.g. "ca. 1900").
		/// </summary>
		public static bool TryParse(string text, out DateTime dateTime)
		{
			dateTime = DateTime.MinValue;
			if (string.IsNullOrWhiteSpace(text)) return false;
			text = text.Trim();
			if (YearOnly.IsMatch(text))
			{
				dateTime = new DateTime(int.Parse(text, CultureInfo.InvariantCulture), 1, 1);
				return true;
			}
			return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dateTime)
				|| DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dateTime);
		}
	}
}
