using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
    #region IsTemplateForReferenceRegex

    /// <summary>
    ///   Represents the regular expression that checks whether a method is an "IsTemplateForReference" method.
    /// </summary>
    /// <remarks>
    ///   The expression checks if the provided string contains the format:
    ///
    ///   <code>
    ///     public bool IsTemplateForReference( CustomTemplate [Foo] , Citation [Bar] )
    ///   </code>
    ///   with the following constraints:
    ///   <list type="bullet">
    ///
    ///     <item>
    ///       Whitespace can appear around '(', ')' and ','.  At least one whitespace character is required
    ///       between the keywords, type names and parameter names.
    ///     </item>
    ///
    ///     <item>
    ///       The <c>[Foo]</c> parameter name of the <c>CustomTemplate</c> parameter is group number 1
    ///       (available as <c>$1</c> in the Replace method).
    ///     </item>
    ///
    ///     <item>
    ///       The <c>[Bar]</c> parameter name of the <c>Citation</c> parameter is group number 2
    ///       (available as <c>$2</c> in the Replace method).
    ///     </item>
    ///
    ///     <item>
    ///       The match is case-insensitive and culture-invariant.
    ///     </item>
    ///
    ///   </list>
    /// </remarks>
    public class IsTemplateForReferenceRegex : Regex
    {

        public IsTemplateForReferenceRegex()
            : base(
                "public\\s+bool\\s+IsTemplateForReference\\s*\\(\\s*CustomTemplate\\s+(\\w+)\\s*,\\s*Citation\\s+(\\w+)\\s*\\)",
                RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant)
        {
        }
    }
    #endregion


    #region CategoryUniqueNameRegex

    /// <summary>
    ///   Represents the regular expression that determines if a category name ends with a whitespace
    ///   character followed by an optional number, for example ' 1' in 'Not Read 1'.
    ///
    ///   The regular expression is meant to match such suffixes when category names are made unique.
    /// </summary>
    public class CategoryUniqueNameRegex : Regex
    {
        #region Constructions

        public CategoryUniqueNameRegex()
            : base(
                "\\s\\d*$",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
        {
        }

        #endregion
    }

    #endregion
}
