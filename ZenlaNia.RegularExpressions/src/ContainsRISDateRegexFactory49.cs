/*
 * Hands the regex engine a new ContainsRISDateRegexRunner49 whenever it requests a runner for
 * matching.
 */
using System.Text.RegularExpressions;

namespace ZenlaNia.RegularExpressions;

internal class ContainsRISDateRegexFactory49 : RegexRunnerFactory
{
    protected override RegexRunner CreateInstance()
    {
      return new ContainsRISDateRegexRunner49();
    }
}
