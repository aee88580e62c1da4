/*
 * Matches square-bracketed or parenthesized text and lone angle brackets; the lazy .+? stops each
 * match at the first closer, and empty pairs are not matched.
 */
namespace ZenlaNia.RegularExpressions {
   using System.Text.RegularExpressions;

   public class ImportFieldPersonCleanupRegex: Regex {
      public ImportFieldPersonCleanupRegex()
         : base("\\[.+?\\]|\\(.+?\\)|\\<|\\>",
                System.Text.RegularExpressions.RegexOptions.None) {
      }

   }

}
