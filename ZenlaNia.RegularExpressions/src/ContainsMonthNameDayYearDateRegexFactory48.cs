/*
 * Hands the regex engine ContainsMonthNameDayYearDateRegexRunner48 runners, which do the matching;
 * warnings 219 and 162 are silenced until the restore below.
 */
#pragma warning disable 219, 162

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    internal class ContainsMonthNameDayYearDateRegexFactory48 : System.Text.RegularExpressions.RegexRunnerFactory
    {
        /// <summary>
        /// Each call builds a new runner, because a runner holds the working state of a match in
        /// progress.
        /// </summary>
        protected override System.Text.RegularExpressions.RegexRunner CreateInstance() { return new ContainsMonthNameDayYearDateRegexRunner48(); }
    }
}
#pragma warning restore 219, 162
