/*
 * Finds dates laid out as year/month/day/other text, with both slashes after the year required:
 * "2003/07/04-06/Summer" and "2003//" match, but "2003/07" does not.
 */
using System;
using System.Collections;
using System.Resources;
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class ContainsRISDateRegex : Regex
	{
		/// <summary>
		/// IgnorePatternWhitespace drops the pattern's line breaks and spaces, and each (?#...) is
		/// only a label; month, day and trailing text may each be empty, and a day range joins with
		/// any dash character.
		/// </summary>
		public ContainsRISDateRegex()
			: base("(?<=\\b)\r\n(?<Year>[1-2][0-9][0-9][0-9]) \r\n(?:(?#MonthGroup)\r\n(?:(?#MonthSeparator)/)\r\n(?<Month>1[0-2]|0?[1-9])?)\r\n(?:(?#DayGroup)\r\n(?:(?#DaySeparator)/)\r\n(?:(?<Day>1[0-9]|2[0-9]|3[0-1]|0?[1-9])?\r\n(?:(?#EndDayGroup)\r\n(?:(?#EndDayConnector)\\p{Pd})\r\n(?:(?#EndDay)1[0-9]|2[0-9]|3[0-1]|0?[1-9]))?\r\n)?)\r\n(?:(?#OtherInfoGroup)\r\n(?:(?#OtherInfoSeparator)/)\r\n(?:(?#OtherInfo)[\\p{L}\\p{N}\\p{Pd}][\\p{L}\\p{N}\\p{Pd}\\p{Zs}]*)?)?",
				RegexOptions.CultureInvariant | RegexOptions.IgnorePatternWhitespace)
		{
		}
	}
}
