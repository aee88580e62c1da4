/*
 * Factory the regex engine calls to get ContainsRISDateRegexRunner48 runners for matching.
 */
using System.Text.RegularExpressions;
namespace ZenlaNia.RegularExpressions
{
	internal class ContainsRISDateRegexFactory48 : RegexRunnerFactory
	{
		public ContainsRISDateRegexFactory48()
		{
		}

		protected override RegexRunner CreateInstance()
		{
			// Each call returns a new runner instance.
			return new ContainsRISDateRegexRunner48();
		}
	}
}
