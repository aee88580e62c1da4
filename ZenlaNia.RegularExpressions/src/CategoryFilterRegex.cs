using System.Text.RegularExpressions;
using System.Reflection.Emit;
using System.Resources;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// <para>
    /// <see cref="CategoryFilterRegex"/> implements the '([1-9][0-9]*)(\.[1-9][0-9]*)*(\.?)(\s|$)' pattern.
    /// </para>
    /// </summary>
    public class CategoryFilterRegex : Regex
    {
        /// <summary>
        /// <para>
        /// Constructs a new instance.
        /// </para>
        /// </summary>
        public CategoryFilterRegex()
            : base("([1-9][0-9]*)(\\.[1-9][0-9]*)*(\\.?)(\\s|$)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.CultureInvariant)
        {
        }
    }
}
