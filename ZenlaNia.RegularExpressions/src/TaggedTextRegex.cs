/*
 * Matches opening or closing b, i, u, sub, sup and font tags in any case; a font tag's quoted face
 * and size values are captured as FontFace and FontSize.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	public class TaggedTextRegex : Regex
	{
		public TaggedTextRegex()
			: base("</?(b|i|u|sub|sup|(font(\\s+face\\s*=\\s*\"(?<FontFace>.+?)\"\\s*)?(\\s+" +
				"size\\s*=\\s*\"(?<FontSize>(\\d+(\\.\\d*)?)?)(\\s*pt)?\"\\s*)?))>",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant)
		{
		}
	}
}
