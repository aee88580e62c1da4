/*
 * Matches a run of placeholders, with ALL capturing the whole run; unlike TaggedPlaceholderRegex,
 * ".*?" before "#" also accepts "{#3}".
 */
namespace ZenlaNia.RegularExpressions
{
	public class TaggedPlaceholdersAllRegex
	: System.Text.RegularExpressions.Regex
	{
		public
		TaggedPlaceholdersAllRegex
		(
		)
		: base(
			"(?<ALL>((?<PLACEHOLDER>\\{.*?#(?<SEQUENCENUMBER>\\d+).*?\\})\\s*)+)",
			System.Text.RegularExpressions.RegexOptions.Singleline)
		{
		}
	}
}
