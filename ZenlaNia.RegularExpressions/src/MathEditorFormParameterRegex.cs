using System.Text.RegularExpressions;
using System.Reflection.Emit;
using System.Resources;

namespace ZenlaNia.RegularExpressions
{
    /// <summary>
    /// <para>
    /// <see cref="MathEditorFormParameterRegex"/> searches for any {...}.
    /// </para>
    /// </summary>
    public class MathEditorFormParameterRegex : Regex
    {
        /// <summary>
        /// <para>
        /// Constructs a new instance.
        /// </para>
        /// </summary>
        public MathEditorFormParameterRegex()
            : base("\\{(.+?)\\}", System.Text.RegularExpressions.RegexOptions.Singleline)
        {
        }
    }
}
