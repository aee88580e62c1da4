/*
 * Regex that finds one or more digits and one whitespace character at a line start.
 */
#pragma warning disable 1591

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    public class TextTransformerTagLayoutXNumbersWhitespaceRegex : Regex
    {
        /// <summary>
        /// \s includes the newline, so a line holding only "12" before a line break also matches.
        /// </summary>
        public TextTransformerTagLayoutXNumbersWhitespaceRegex()
            : base("^\\d+\\s", System.Text.RegularExpressions.RegexOptions.Multiline)
        {
        }
    }
}
