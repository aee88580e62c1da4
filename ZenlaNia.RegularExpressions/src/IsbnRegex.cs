/*
 * Captures ISBN-like runs into the group ISBN by trying six alternatives in order: first 978 or
 * 979 prefixes with hyphen or space separators, then bare runs of 10 or 13 digits, x, hyphens or
 * spaces.
 */
namespace ZenlaNia.RegularExpressions
{
   using System.Text.RegularExpressions;

   public class IsbnRegex: Regex {
      /// <summary>
      /// For example, 9783161484100 fails the first two alternatives, which need a separator after
      /// the prefix, and matches the third as 978 followed by ten digits.
      /// </summary>
      public IsbnRegex()
         : base("(?<ISBN>(978\\-|979\\-)(\\d|\\-){11,13})|(?<ISBN>(978\\s|979\\s)(\\d|\\s){11,13})|(?<ISBN>(978|979)(\\-){0,1}(\\d|\\s){10})|(?<ISBN>(\\d|x|X){10})|(?<ISBN>(\\d|\\-|x|X){13})|(?<ISBN>(\\d|\\s|x|X){13})",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace | System.Text.RegularExpressions.RegexOptions.CultureInvariant) {
      }

   }

}
