/*
 * Matches each run of digits, such as 12 in "12th ed.".
 */
namespace ZenlaNia.RegularExpressions {
   using System.Text.RegularExpressions;

   public class ReferenceEditionNumberRegex: Regex {
      public ReferenceEditionNumberRegex()
         : base("\\d+",
                System.Text.RegularExpressions.RegexOptions.CultureInvariant) {
      }

   }

}
