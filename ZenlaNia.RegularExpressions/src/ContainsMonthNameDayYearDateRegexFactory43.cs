/*
 * Hands the .NET Regex engine a runner object whenever it needs one to perform a match.
 */
namespace ZenlaNia.RegularExpressions
{
	class ContainsMonthNameDayYearDateRegexFactory43 : System.Text.RegularExpressions.RegexRunnerFactory
	{
		protected override System.Text.RegularExpressions.RegexRunner CreateInstance()
		{
			// Builds a new runner on each call; the engine decides when to ask for another.
			return new ContainsMonthNameDayYearDateRegexRunner43();
		}
    }
}
