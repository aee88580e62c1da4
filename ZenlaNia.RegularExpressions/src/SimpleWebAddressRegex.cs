/*
 * Matches www, optional digits and a dot at the input's start, such as "www2.", case-sensitively.
 */
namespace ZenlaNia.RegularExpressions {
   using System.Text.RegularExpressions;

   public class SimpleWebAddressRegex: Regex {
      public SimpleWebAddressRegex()
         : base("^www\\d*\\.",
                System.Text.RegularExpressions.RegexOptions.None) {
      }

   }

}
