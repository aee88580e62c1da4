/*
 * Matches a run of placeholders such as "{a#1} {b#2}" as one match holding each PLACEHOLDER and
 * SEQUENCENUMBER capture; Singleline lets a placeholder span lines.
 */
namespace ZenlaNia.RegularExpressions
{
	public class TaggedPlaceholderRegex
	: System.Text.RegularExpressions.Regex
	{
		public
		TaggedPlaceholderRegex
		(
		)
		: base(
			"((?<PLACEHOLDER>\\{.+?#(?<SEQUENCENUMBER>\\d+).*?\\})\\s*)+",
			System.Text.RegularExpressions.RegexOptions.Singleline)
		{
		}
	}
}
