using System.Text.RegularExpressions;
using System.Reflection.Emit;
using System.Resources;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// <para>
    /// <see cref="PersonSeparatorRegex"/> implements the '(,|\bund\b|\band\b|&amp;|\r?\n)' pattern.
    /// </para>
    /// </summary>
    public class PersonSeparatorRegex : Regex
    {
        /// <summary>
        /// <para>
        /// Constructs a new instance.
        /// </para>
        /// </summary>
        public PersonSeparatorRegex()
            : base("(,|\\bund\\b|\\band\\b|&|\\r?\\n)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.CultureInvariant)
        {
        }
    }
}
