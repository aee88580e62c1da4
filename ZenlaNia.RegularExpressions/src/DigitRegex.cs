using System.Text.RegularExpressions;
using System.Reflection.Emit;
using System.Resources;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// <para>
    /// Represents the regular expression that matches a single digit.
    /// </para>
    /// </summary>
    public class DigitRegex : Regex
    {
        /// <summary>
        /// <para>
        /// Constructs a new instance.
        /// </para>
        /// </summary>
        public DigitRegex()
            : base("\\d", System.Text.RegularExpressions.RegexOptions.None)
        {
        }
    }
}
