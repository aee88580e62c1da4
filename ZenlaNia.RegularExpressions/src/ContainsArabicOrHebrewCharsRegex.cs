/*
 * Matches one character from the Unicode Arabic or Hebrew blocks, so IsMatch detects any such
 * character.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
    public class ContainsArabicOrHebrewCharsRegex : Regex
    {
        public ContainsArabicOrHebrewCharsRegex()
            : base("[\\p{IsArabic}\\p{IsHebrew}]",
                RegexOptions.None)
        {
        }
    }
}
