/*
 * Matches each single non-word character, whitespace or punctuation alike, so Replace can
 * substitute every one.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
    public class WhitespaceAndPunctuationReplacementRegex : Regex
    {
        public WhitespaceAndPunctuationReplacementRegex()
            : base("\\W",
                RegexOptions.Multiline | RegexOptions.CultureInvariant)
        {
        }
    }
}
