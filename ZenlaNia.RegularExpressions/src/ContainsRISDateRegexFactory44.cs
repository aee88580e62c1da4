/*
 * Gives the regex engine ContainsRISDateRegexRunner44 runners that perform the matching.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions
{
	// ContainsRISDateRegexFactory
	internal class ContainsRISDateRegexFactory44 : RegexRunnerFactory
	{
		/// <summary>
		/// Each call builds a separate runner instance.
		/// </summary>
		protected override RegexRunner CreateInstance() { return new ContainsRISDateRegexRunner44(); }
	}

}
