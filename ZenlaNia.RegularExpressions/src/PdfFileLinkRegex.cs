namespace ZenlaNia.RegularExpressions
{
   using System.Collections;
   using System.Text.RegularExpressions;

   /// <summary>
   /// Four alternatives all fill PDFFILELINK: a quoted or bare href/content value ending in .pdf,
   /// an href whose link text starts with a full-text or PDF label, an href value up to PDFSTART,
   /// and a bare http URL containing cgi-bin/fulltext.
   /// </summary>
   public class PdfFileLinkRegex : System.Text.RegularExpressions.Regex {
      // Lazy quantifiers stop at the first .pdf or PDFSTART, so each match takes the shortest
      // link, not the rest of the page; the cgi-bin/fulltext link runs up to its closing quote.
      public PdfFileLinkRegex()
         : base(@"(href|content)=(\""|'){0,1}(?<PDFFILELINK>[^\""^\']+?\.pdf)|href=(\""|')(?<PDFFILELINK>[^\""^\']+)[^\>]+?\>(FullText[a-z0-9\s]+?|Full text[a-z0-9\s]+?|Pdf[a-z0-9\s]+?|Pdf File[a-z0-9\s]+?|Pdf Download[a-z0-9\s]+?|Fulltext download[a-z0-9\s]+?)\<|href=(\""|'){0,1}(?<PDFFILELINK>.+?PDFSTART)|(?<PDFFILELINK>http://[^\""'=]+?cgi-bin/fulltext[^\""^\']+)",
                RegexOptions.IgnoreCase) {
      }
   }
}
