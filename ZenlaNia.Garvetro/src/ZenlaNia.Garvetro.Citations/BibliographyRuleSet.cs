using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The rules for the bibliography. Indentation and spacing are in twips (1440 an inch); a
    /// positive HangingIndentation indents all lines but the first.
    /// </summary>
    public class BibliographyRuleSet
    {
        /// <summary>
        /// The defaults give an unordered list whose main index, when shown, reads "[1]" followed
        /// by a tab in Arabic digits. MainIndexMinimumLength and SpacingAfter stay at 0.
        /// </summary>
        public BibliographyRuleSet()
        {
            InsertBibliographyHeading = true;
            BibliographyHeading = "Bibliography";
            ListFormat = CitationStyleListFormat.UnorderedList;
            // 284 twips is 284 / 1440 ≈ 0.197 inch, about 5 mm, for every line after the first.
            HangingIndentation = 284;
            MainIndexNumeralSystem = NumeralSystem.Arabic;
            MainIndexLeadingText = "[";
            MainIndexTrailingText = "]";
            MainIndexSegregatingText = "\t";
            MainIndexFillMinimumLengthWith = ' ';
            SubIndexNumeralSystem = NumeralSystem.None;
            MultipleEntrySeparator = "; ";
        }

        public bool SuppressBibliography { get; set; }
        public bool InsertBibliographyHeading { get; set; }
        public string BibliographyHeading { get; set; }
        public int HangingIndentation { get; set; }
        public int SpacingAfter { get; set; }
        public CitationStyleListFormat ListFormat { get; set; }

        public NumeralSystem MainIndexNumeralSystem { get; set; }
        public int MainIndexMinimumLength { get; set; }
        public char MainIndexFillMinimumLengthWith { get; set; }
        public string MainIndexLeadingText { get; set; }
        public FontStyle MainIndexLeadingTextFontStyle { get; set; }
        public FontStyle MainIndexFontStyle { get; set; }
        public string MainIndexTrailingText { get; set; }
        public FontStyle MainIndexTrailingTextFontStyle { get; set; }
        public string MainIndexSegregatingText { get; set; }

        public string UnorderedListLeadingText { get; set; }
        public string UnorderedListSegregatingText { get; set; }

        public NumeralSystem SubIndexNumeralSystem { get; set; }
        public FontStyle SubIndexFontStyle { get; set; }
        public string SubIndexLeadingText { get; set; }
        public FontStyle SubIndexLeadingTextFontStyle { get; set; }
        public string SubIndexTrailingText { get; set; }
        public FontStyle SubIndexTrailingTextFontStyle { get; set; }
        public bool SubIndexHasRepeatedMainIndex { get; set; }
        public FontStyle SubIndexRepeatedMainIndexFontStyle { get; set; }
        public string SubIndexTextAfterRepeatedMainIndex { get; set; }
        public FontStyle SubIndexTextAfterRepeatedMainIndexFontStyle { get; set; }

        public string MultipleEntrySeparator { get; set; }
        public FontStyle MultipleEntrySeparatorFontStyle { get; set; }
        public bool MultipleEntrySeparatorReplacesFinalCharacter { get; set; }

        /// <summary>
        /// The main index number in Arabic digits padded to the minimum length.
        /// </summary>
        public string FillIndexNumberToMinimumLength(int number)
        {
            // Passes NumeralSystem.None, not MainIndexNumeralSystem, so the numeral system chosen
            // for the main index does not change this text. Only the minimum length and fill
            // character from this rule set apply.
            return NumeralSystemConverter.IntToString(number, NumeralSystem.None, MainIndexMinimumLength, MainIndexFillMinimumLengthWith);
        }
    }
}
