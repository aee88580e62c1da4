/*
 * Regex that splits text into a leading relational operator and the value after it.
 */
#pragma warning disable 1591

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    public class QueryEngineRelationalOperatorRegex : Regex
    {
        /// <summary>
        /// For " &gt;= 5", RelationalOperator1 is "&gt;", RelationalOperator2 is "=" and Value is
        /// "5"; ExplicitCapture keeps only these named groups.
        /// </summary>
        public QueryEngineRelationalOperatorRegex()
            : base("^\\s*(?\u003cRelationalOperator1\u003e>|<|=)\\s*(?\u003cRelationalOperator2\u003e=)?\\s*(?\u003cValue\u003e.*)",
                   System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.CultureInvariant)
        {
        }
    }
}
