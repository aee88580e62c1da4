namespace ZenlaNia.RegularExpressions
{
   using System.Collections;
   using System.Text.RegularExpressions;

   internal partial class DoiRegexRunner88 : RegexRunner {

     protected override void InitTrackCount() {
         runtrackcount = 18;
     }
   }

   internal class DoiRegexFactory88 : RegexRunnerFactory {

     protected override RegexRunner CreateInstance() {
         return new DoiRegexRunner88();
     }
   }
   public class DoiRegex : Regex {
      public DoiRegex() {
         // The label group is optional, so "doi: 10.1000/x" and a bare "10.1000/x" both match; the
         // lazy DOI stops at the first whitespace or line end.
         this.pattern = @"(doi:?\s*)?(?<DOI>10\.\d+\/.+?)(\s|$)";
         // Multiline lets $ match before each newline, so a DOI ending a line stops there.
         this.roptions = RegexOptions.IgnoreCase | RegexOptions.Multiline;
         this.factory = new DoiRegexFactory88();
         this.capnames = new Hashtable();
         this.capnames.Add("0", 0);
         this.capnames.Add("1", 1);
         // DOI is numbered 3, after groups 1 and 2.
         this.capnames.Add("DOI", 3);
         this.capnames.Add("2", 2);
         this.capslist = new string[] {
            "0",
            "1",
            "2",
            "DOI"};
         this.capsize = 4;
         InitializeReferences();
      }
   }
}
