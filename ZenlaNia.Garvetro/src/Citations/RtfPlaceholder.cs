/*
 * Replaces a placeholder's text range in an RTF document with the formatted text of its citations.
 * GetRtfBuilder collects the text units of every printing entry into one RawRtfBuilder, and Emit
 * writes that builder into the placeholder's DynamicRange after clearing it. A null builder means
 * nothing should be written, so the range is left unchanged. When an entry's citation yields no
 * text because it is limited to the year or the person, its flags are cleared for a retry and then
 * restored.
 */
namespace ZenlaNia.Garvetro.Citations
{
    #region Using Directives

    using System.Linq;
    using ZenlaNia.Garvetro.Citations.Rtf;

    #endregion Using Directives

    /// <summary>
    /// Represents a RTF placeholder.
    /// </summary>
    public class RtfPlaceholder : RawFileFormatPlaceholder
    {
        #region Constructors

        internal RtfPlaceholder(RawFileFormatCitationDocument document, IDynamicRange range) : base(document, range) { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Writes nothing when GetRtfBuilder returns null. An empty but non-null builder, which is
        /// what a placeholder with no printing entries produces, still clears the range.
        /// </summary>
        internal override void Emit()
        {
            RawRtfBuilder builder = GetRtfBuilder();
            if (builder != null)
            {
                // The range is refreshed before its text is cleared, so the clear and the emit act
                // on the range's current bounds.
                DynamicRange.Refresh();
                DynamicRange.Text = string.Empty;
                (DynamicRange as IRange).Emit(builder);
            }
        }

        /// <summary>
        /// Returns null when the placeholder is not ready, or when entries exist but none produced
        /// text. Returns an empty builder when there are no entries at all. Each YearOnly or
        /// PersonOnly flag it clears during a retry is restored before the next entry is processed.
        /// </summary>
        internal RawRtfBuilder GetRtfBuilder()
        {
            if (IsReady == false) return null;

            PlaceholderEntryCollection printingEntries = GetPrintingEntries();
            RawRtfBuilder textUnits = new RawRtfBuilder();
            bool hasEmitted = false;

            if (printingEntries.Count > 0)
            {
                foreach (PlaceholderEntry printingEntry in printingEntries)
                {
                    PlaceholderCitation citation = printingEntry.GetCitation();
                    if (citation == null)
                        continue;

                    TextUnitCollection pieces = citation.GetTextUnits();
                    if (pieces == null)
                        continue;

                    if (Environment.VerboseLogging)
                        Gibraltar.Agent.Log.Verbose(string.Empty, "Emitting RTF Placeholder",
                                                    "Placeholder Index: {0}\n\rStoryRangeType:{1}\n\rPrinting Entry: {2}\n\rTextunits: |{3}|\n\rCitation Style: {4}", this.RawFileFormatCitationDocument.RawFileFormatPlaceholders.IndexOf(this),
                                                    this.StoryRangeType, printingEntry.Reference.ShortTitle, pieces, this.Publication.CitationStyle.Name);

                    // Example: an entry with YearOnly set yields no units. It is rendered again
                    // without the restriction, the flag is set back, and the full units are
                    // appended instead.
                    if (pieces.Any() == false && citation.Entry != null && citation.Entry.YearOnly == true)
                    {
                        citation.Entry.YearOnly = false;
                        pieces = citation.GetTextUnits();
                        citation.Entry.YearOnly = true;

                        if (pieces.Any() == false)
                            continue;
                    }
                    else if (pieces.Any() == false && citation.Entry != null && citation.Entry.PersonOnly == true)
                    {
                        citation.Entry.PersonOnly = false;
                        pieces = citation.GetTextUnits();

                        if (pieces.Any() == false && citation.Entry.YearOnly == true)
                        {
                            citation.Entry.YearOnly = false;
                            pieces = citation.GetTextUnits();
                            citation.Entry.YearOnly = true;
                        }

                        citation.Entry.PersonOnly = true;

                        if (pieces.Any() == false)
                            continue;
                    }
                    else if (pieces.Any() == false)
                    {
                        continue;
                    }

                    textUnits.Append(pieces);
                    hasEmitted = true;
                }
            }


            // With no entries the placeholder renders as nothing. If the characters on both sides
            // of it are spaces, the one after it is removed so the text keeps a single space.
            if (printingEntries.Any() == false)
            {
                //avoid a double space where the empty placeholder was
                DynamicRange.Refresh();
                IStaticRange startRange = null;
                IStaticRange endRange = null;

                // Neighbours are read only when they exist: one character before Start if Start is
                // past 0, and one after End if End is before the story's end.
                if (DynamicRange.Start > 0)
                    startRange = DynamicRange.StoryRange.GetRange(DynamicRange.Start - 1, DynamicRange.Start);
                if (DynamicRange.End < DynamicRange.StoryRange.Range.End)
                    endRange = DynamicRange.StoryRange.GetRange(DynamicRange.End, DynamicRange.End + 1);

                if (startRange != null && endRange != null &&
                    startRange.Text == " " &&
                    endRange.Text == " ")
                    endRange.Text = string.Empty;
            }

            // Returning null here stops Emit from wiping the range when every entry was skipped.
            if (printingEntries.Count > 0 && hasEmitted == false)
                return null;


            return textUnits;
        }

        #endregion Methods
    }
}
