/*
 * Wraps the pattern ".*" as a Regex, so any input matches, at least as an empty string.
 */
#pragma warning disable 1591

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    public class QueryEngineAllRegex : Regex
    {
        public QueryEngineAllRegex()
            : base(".*", System.Text.RegularExpressions.RegexOptions.None)
        {
        }
    }
}
