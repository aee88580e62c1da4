/*
 * Regex that finds two word characters and a hyphen at the start of a line.
 */
#pragma warning disable 1591

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    public class TextTransformerTagLayout2LettersHyphenRegex : Regex
    {
        /// <summary>
        /// \w also covers digits and underscore, so "4_-" matches too.
        /// </summary>
        public TextTransformerTagLayout2LettersHyphenRegex()
            : base("^\\w\\w-", System.Text.RegularExpressions.RegexOptions.Multiline)
        {
        }
    }
}
