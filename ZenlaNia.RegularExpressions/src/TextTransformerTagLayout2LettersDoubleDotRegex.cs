/*
 * Regex that finds two word characters followed by a colon at the start of a line.
 */
#pragma warning disable 1591

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    public class TextTransformerTagLayout2LettersDoubleDotRegex : Regex
    {
        /// <summary>
        /// Multiline makes ^ match after each newline, so "ab:" matches on any line.
        /// </summary>
        public TextTransformerTagLayout2LettersDoubleDotRegex()
            : base("^\\w\\w:", System.Text.RegularExpressions.RegexOptions.Multiline)
        {
        }
    }
}
