/*
 * Matches a public class CustomTemplateCondition declaration implementing ITemplateConditionMacro,
 * in any letter case.
 */
namespace ZenlaNia.RegularExpressions
{
	using System.Text.RegularExpressions;

	public class CustomTemplateConditionRegex: Regex
	{
		/// <summary>
		/// Group 1 holds the class header and group 2 the colon and interface name; \s* also
		/// accepts no whitespace.
		/// </summary>
		public CustomTemplateConditionRegex()
			: base("(public\u005cs*class\u005cs*CustomTemplateCondition)(\u005cs*:\u005cs*ITemplateConditionMacro)", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant)
		{
		}
	}
}
