using System.Linq;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The citation of one placeholder entry. The entries of a placeholder print one after the
    /// other: in the text they share one pair of parentheses (none inside parentheses or with
    /// /nopar) and are separated by "; ", in a footnote they are separated by "; " and the last
    /// ends with a full stop, unless the text after the placeholder starts with a full stop, comma,
    /// semicolon or colon.
    /// </summary>
    public class PlaceholderCitation : Citation
    {
        internal PlaceholderCitation(PlaceholderEntry entry)
            : base(entry.Reference)
        {
            Entry = entry;
        }

        public PlaceholderEntry Entry { get; private set; }

        public TextUnitCollection GetTextUnits()
        {
            var placeholder = Entry.Placeholder;
            var printingEntries = placeholder == null ? new PlaceholderEntryCollection() : placeholder.GetPrintingEntries();
            var position = printingEntries.IndexOf(Entry);
            var isFirst = position <= 0;
            var isLast = position < 0 || position == printingEntries.Count - 1;

            var ruleSet = Entry.RuleSetOverride;
            if (ruleSet == RuleSetOverride.None)
            {
                ruleSet = placeholder != null && placeholder.StoryRangeType == StoryRangeType.Footnote ? RuleSetOverride.Footcit : RuleSetOverride.Textcit;
            }

            var textUnits = new TextUnitCollection();

            if (ruleSet == RuleSetOverride.Bibcit)
            {
                if (!isFirst) textUnits.Add(new LiteralTextUnit("; ", FontStyle.Regular));
                AddText(textUnits, Entry.Prefix);
                textUnits.AddRange(GetBibliographyTextUnits(Reference, isLast && string.IsNullOrEmpty(Entry.Suffix)));
                AddText(textUnits, Entry.Suffix);
                return textUnits;
            }

            var isFootnote = ruleSet == RuleSetOverride.Footcit;
            // One /nopar leaves out the parentheses around all entries of the placeholder.
            var parentheses = !isFootnote && !Entry.NoPar && !printingEntries.Any(entry => entry.NoPar) && placeholder != null && !placeholder.IsInsideParentheses;

            if (isFirst)
            {
                if (parentheses) textUnits.Add(new LiteralTextUnit("(", FontStyle.Regular));
            }
            else
            {
                textUnits.Add(new LiteralTextUnit("; ", FontStyle.Regular));
            }

            int firstTextIndex = textUnits.Count;
            AddText(textUnits, Entry.Prefix);

            var persons = GetPersons(Reference, "/");
            string body;
            if (Entry.PersonOnly) body = persons;
            else if (Entry.YearOnly) body = GetYear(Reference);
            else body = string.IsNullOrEmpty(persons) ? GetYear(Reference) : persons + " " + GetYear(Reference);
            AddText(textUnits, body);

            if (isFootnote && !Entry.PersonOnly && !Entry.YearOnly)
            {
                AddText(textUnits, ": ");
                textUnits.Add(new LiteralTextUnit(GetTitle(Reference), FontStyle.Italic));
            }

            if (Entry.PageRange != null && Entry.PageRange != PageRange.Empty)
            {
                AddText(textUnits, ", " + Entry.PageRange.PrettyString);
            }

            AddText(textUnits, Entry.Suffix);

            if (isLast)
            {
                if (parentheses) textUnits.Add(new LiteralTextUnit(")", FontStyle.Regular));
                if (isFootnote && (placeholder == null || !placeholder.IsFollowedByPunctuation)) textUnits.Add(new LiteralTextUnit(".", FontStyle.Regular));
            }

            // A citation that starts a sentence, or the text of a footnote, starts with a capital.
            if (isFirst && placeholder != null && textUnits.Count > firstTextIndex)
            {
                var needsCasing = isFootnote
                    ? placeholder.NeedsCharacterCasingForFootnoteCitation(AutoFirstLetterCapitalization.StartTextInFootnotesForAllElements)
                    : placeholder.NeedsCharacterCasingForInTextCitation();
                if (needsCasing)
                {
                    var first = (LiteralTextUnit)textUnits[firstTextIndex];
                    first.Text = char.ToUpper(first.Text[0]) + first.Text.Substring(1);
                }
            }

            // Nothing was cited if only punctuation was made.
            if (string.IsNullOrEmpty(body) && string.IsNullOrEmpty(Entry.Prefix) && string.IsNullOrEmpty(Entry.Suffix)) textUnits.Clear();

            return textUnits;
        }

        static void AddText(TextUnitCollection textUnits, string text)
        {
            if (!string.IsNullOrEmpty(text)) textUnits.Add(new LiteralTextUnit(text, FontStyle.Regular));
        }
    }
}
