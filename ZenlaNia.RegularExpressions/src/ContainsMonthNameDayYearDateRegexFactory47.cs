/*
 * Regex runner factory; each CreateInstance call returns a new
 * ContainsMonthNameDayYearDateRegexRunner47.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	internal class ContainsMonthNameDayYearDateRegexFactory47 : RegexRunnerFactory
	{
		protected override RegexRunner CreateInstance() => new ContainsMonthNameDayYearDateRegexRunner47();
	}
}
