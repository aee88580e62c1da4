/*
 * Matches one period, semicolon, colon, comma or slash at the start or end of any line, because
 * Multiline makes ^ and $ anchor per line.
 */
namespace ZenlaNia.RegularExpressions {
   using System.Text.RegularExpressions;

   public class ImportFieldAllFieldsCleanupRegex: Regex {
      public ImportFieldAllFieldsCleanupRegex()
         : base("^(\\.|;|:|,|/)|(\\.|;|:|,|/)$",
                System.Text.RegularExpressions.RegexOptions.Multiline) {
      }

   }

}
