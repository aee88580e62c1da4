/*
 * Matches tokens starting with a scheme, www, urn:, doi: or mailto: after line start, ';' or
 * whitespace, ending lazily at a separator.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class UrlRegex : Regex
	{
		public UrlRegex()
			: base("(^|(?<=;)|(?<=\\s))((\\w+://|(www[0-9]*)\\.|urn:|doi:|mailto:).+?)((?=;?\\s)|(?=;$)|(?=;\\w+://)|(?=;mailto:)|(?=;doi:)|(?=;urn:)|$)",
				(RegexOptions.CultureInvariant | RegexOptions.IgnoreCase))
		{
		}
	}
}
