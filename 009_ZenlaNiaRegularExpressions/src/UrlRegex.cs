using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	/// <summary>
	/// Hands the engine a fresh UrlRegexRunner83 for each match, so runner state is never shared
	/// between matches.
	/// </summary>
	internal class UrlRegexFactory83 : RegexRunnerFactory
	{
		protected override RegexRunner CreateInstance()
		{
			return new UrlRegexRunner83();
		}
	}

	public class UrlRegex : Regex
	{
		public UrlRegex()
		{
			// A link starts at the text start, after ";" or after whitespace, and ends lazily
			// before whitespace, a trailing ";" or a ";" that opens another link.
			pattern = "(^|(?<=;)|(?<=\\s))((\\w+://|(www[0-9]*)\\.|urn:|doi:|mailto:).+?)((?=;?\\s)|(?=;$)|(?=;\\w+://)|(?=;mailto:)|(?=;doi:)|(?=;urn:)|$)";
			roptions = (RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
			factory = new UrlRegexFactory83();
			// Six slots: group 0 plus the five numbered groups of the pattern.
			capsize = 6;
			InitializeReferences();
		}
	}
}
