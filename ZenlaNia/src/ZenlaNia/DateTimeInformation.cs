using System;
using System.Globalization;

namespace ZenlaNia
{
	/// <summary>Dates as people and bibliographic formats write them.</summary>
	public static class DateTimeInformation
	{
		// ISO and RIS forms ("2019-05-01", "2019/05/01/"), and the German day.month.year.
		static readonly string[] _formats = { "yyyy-MM-dd", "yyyy-MM", "yyyy/MM/dd", "yyyy/MM/dd/", "yyyy/MM", "yyyy/MM/", "dd.MM.yyyy", "d.M.yyyy", "dd.MM.yy", "d.M.yy" };

		/// <summary>
		/// Reads the whole text as a date: in one of the ISO, RIS and German forms, else in the current culture's forms or
		/// the invariant culture's. Text that holds more than a date (such as "ca. 1900") is no date.
		/// </summary>
		public static bool TryParse(string text, out DateTime dateTime)
		{
			dateTime = DateTime.MinValue;
			if (string.IsNullOrWhiteSpace(text)) return false;
			text = text.Trim();
			// The fixed forms go first: a date with dots is day first, whatever the culture.
			return DateTime.TryParseExact(text, _formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime)
				|| DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dateTime)
				|| DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dateTime);
		}
	}
}
