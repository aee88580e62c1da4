namespace ZenlaNia.RegularExpressions
{
   using System.Collections;
   using System.Text.RegularExpressions;

   internal class PdfFileLinkRegexFactory87 : System.Text.RegularExpressions.RegexRunnerFactory {
      protected override System.Text.RegularExpressions.RegexRunner CreateInstance() {
         return new PdfFileLinkRegexRunner87();
      }
   }
   /// <summary>
   /// Four alternatives all fill PDFFILELINK: a quoted or bare href/content value ending in .pdf,
   /// an href whose link text starts with a full-text or PDF label, an href value up to PDFSTART,
   /// and a bare http URL containing cgi-bin/fulltext.
   /// </summary>
   public class PdfFileLinkRegex : System.Text.RegularExpressions.Regex {
      public PdfFileLinkRegex() {
         // Lazy quantifiers stop at the first .pdf or PDFSTART, so each match takes the shortest
         // link, not the rest of the page.
         this.pattern = @"(href|content)=(\""|'){0,1}(?<PDFFILELINK>[^\""^\']+?\.pdf)|href=(\""|')(?<PDFFILELINK>[^\""^\']+)[^\>]+?\\>(FullText[a-z0-9\\s]+?|Full text[a-z0-9\s]+?|Pdf[a-z0-9\s]+?|Pdf File[a-z0-9\s]+?|Pdf Download[a-z0-9\s]+?|Fulltext download[a-z0-9\s]+?)\<|href=(\""|'){0,1}(?<PDFFILELINK>.+?PDFSTART)|(?<PDFFILELINK>http://[^\""'=]+?cgi-bin/fulltext[^\""^\']+?)";
         this.roptions = RegexOptions.IgnoreCase;
         this.factory = new PdfFileLinkRegexFactory87();
         this.capnames = new Hashtable();
         this.capnames.Add("3", 3);
         this.capnames.Add("0", 0);
         this.capnames.Add("1", 1);
         this.capnames.Add("4", 4);
         this.capnames.Add("5", 5);
         // Named groups are numbered after the unnamed ones, so PDFFILELINK is 6; capsize must
         // stay one more than the highest number.
         this.capnames.Add("PDFFILELINK", 6);
         this.capnames.Add("2", 2);
         this.capslist = new string[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "PDFFILELINK"};
         this.capsize = 7;
         InitializeReferences();
      }
   }
}
