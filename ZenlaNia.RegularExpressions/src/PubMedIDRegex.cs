/*
 * Captures the digits after pmid, pubmedid or pubmed id, ignoring case, into the group PMID. One
 * separator (-, :, = or whitespace) may sit between optional whitespace, so "PMID: 12345" yields
 * 12345.
 */
namespace ZenlaNia.RegularExpressions {
   using System.Text.RegularExpressions;

   public class PubMedIDRegex: Regex {
      public PubMedIDRegex()
         : base("(pmid|pubmedid|pubmed id)\\s*(-|:|=|\\s)\\s*(?<PMID>\\d+)",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.CultureInvariant) {
      }

   }

}
