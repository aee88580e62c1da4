using System.Text.RegularExpressions;
using System.Reflection.Emit;
using System.Resources;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// <para>
    /// <see cref="ComponentPartFilterRegex"/> implements the '(public\s*class\s*ComponentPartFilter)(\s*:\s*IComponentPartFilter)' pattern.
    /// </para>
    /// </summary>
    public class ComponentPartFilterRegex : Regex
    {
        /// <summary>
        /// <para>
        /// Constructs a new instance.
        /// </para>
        /// </summary>
        public ComponentPartFilterRegex()
            : base("(public\\s*class\\s*ComponentPartFilter)(\\s*:\\s*IComponentPartFilter)", System.Text.RegularExpressions.RegexOptions.None)
        {
        }
    }
}
