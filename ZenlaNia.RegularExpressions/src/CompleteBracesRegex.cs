using System.Text.RegularExpressions;
using System.Reflection.Emit;
using System.Resources;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// <para>
    /// <see cref="CompleteBracesRegex"/> searches for any {...}.
    /// </para>
    /// </summary>
    public class CompleteBracesRegex : Regex
    {
        /// <summary>
        /// <para>
        /// Constructs a new instance.
        /// </para>
        /// </summary>
        public CompleteBracesRegex()
            : base("\\{.+?\\}", System.Text.RegularExpressions.RegexOptions.None)
        {
        }
    }
}
