/*
 * Regex that finds the text from a line start up to the first colon on it.
 */
#pragma warning disable 1591

namespace ZenlaNia.RegularExpressions
{
    using System.Text.RegularExpressions;

    public class TextTransformerTagLayoutXLettersDoubleDotRegex : Regex
    {
        /// <summary>
        /// The lazy .+? stops at the first colon, so "a:b:c" matches only "a:".
        /// </summary>
        public TextTransformerTagLayoutXLettersDoubleDotRegex()
            : base("^.+?:", System.Text.RegularExpressions.RegexOptions.Multiline)
        {
        }
    }
}
