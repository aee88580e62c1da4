/*
 * Matches whitespace followed by an editor marker such as ed., hrsg., herausgeber, editor or hg.;
 * matching is case-sensitive, so " Ed." does not match.
 */
namespace ZenlaNia.RegularExpressions {
   using System.Text.RegularExpressions;

   public class ImportFieldEditorRegex: Regex {
      public ImportFieldEditorRegex()
         : base("\\s(ed\\.|hrsg\\.|herausgeber|editor|hg\\.|hg\\.|ed\\.)",
                System.Text.RegularExpressions.RegexOptions.None) {
      }

   }

}
