/*
 * Regex that finds runs of whitespace, the words AND or OR, parentheses, or a colon.
 */
#pragma warning disable 1591

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    public class QueryEngineNeedsQuotationsMarksRegex : Regex
    {
        /// <summary>
        /// Matching is case-sensitive, so "and" is not found, but AND also matches inside longer
        /// words.
        /// </summary>
        public QueryEngineNeedsQuotationsMarksRegex()
            : base("(\\s+|AND|OR|\\(|\\)|\\:)", System.Text.RegularExpressions.RegexOptions.CultureInvariant)
        {
        }
    }
}
