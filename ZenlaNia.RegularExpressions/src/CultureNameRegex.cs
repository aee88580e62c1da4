/*
 * Accepts whole strings like "en" or "en-US", optionally prefixed by an uppercase-lowercase letter
 * pair and hyphen.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class CultureNameRegex : Regex
	{
		public CultureNameRegex()
			: base("^([A-Z][a-z]-)?[a-z]{2}(-[A-Z]{2,3})?$",
				RegexOptions.CultureInvariant)
		{
		}
	}
}
