namespace ZenlaNia.RegularExpressions
{
   using System.Collections;
   using System.Text.RegularExpressions;

   public class DoiRegex : Regex {
      // The label group is optional, so "doi: 10.1000/x" and a bare "10.1000/x" both match; the
      // lazy DOI stops at the first whitespace or line end.
      // Multiline lets $ match before each newline, so a DOI ending a line stops there.
      public DoiRegex()
         : base(@"(doi:?\s*)?(?<DOI>10\.\d+\/.+?)(\s|$)",
                RegexOptions.IgnoreCase | RegexOptions.Multiline) {
      }
   }
}
