/*
 * Loosely checks a whole string as an e-mail address, ending in a two-to-five-character top-level
 * part.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class EMailValidationSimpleRegex : Regex
	{
		public EMailValidationSimpleRegex()
			: base("^[\\w-+_~\\.]+@([\\w-]{2,}\\.)+?\\w{2,5}$",
				RegexOptions.CultureInvariant)
		{
		}
	}
}
