using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Reads the dates that bibliographic data gives: a whole date in the user's or the invariant
	/// culture ("2019-05-01", "1.5.2019", "May 1, 2019"), a year and month ("2019-05", "05/2019")
	/// or a bare year ("2019", which gives 1 January). Text around a date ("ca. 1900") does not parse.
	/// </summary>
	public static class DateTimeInformation
	{
		static readonly Regex YearMonthRegex = new Regex(@"^(?:(?<YEAR>\d{4})(?:[-/.](?<MONTH>\d{1,2}))?|(?<MONTH>\d{1,2})[-/.](?<YEAR>\d{4}))$");

		public static bool TryParse(string text, out DateTime dateTime)
		{
			dateTime = DateTime.MinValue;
			if (string.IsNullOrWhiteSpace(text)) return false;
			text = text.Trim();

			var match = YearMonthRegex.Match(text);
			if (match.Success)
			{
				var year = int.Parse(match.Groups["YEAR"].Value, CultureInfo.InvariantCulture);
				var month = match.Groups["MONTH"].Success ? int.Parse(match.Groups["MONTH"].Value, CultureInfo.InvariantCulture) : 1;
				if (year < 1 || month < 1 || month > 12) return false;
				dateTime = new DateTime(year, month, 1);
				return true;
			}

			return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dateTime) ||
				DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dateTime);
		}
	}
}
