/*
 * Formats a publication built from RTF, ODT, Doc or Docx documents. Format walks every document,
 * emits each placeholder that is ready, reports progress, appends a bibliography to the last
 * document only, and saves each document that has a file name. The bibliography is built from the
 * style's bibliography rule set, with its numbering, sub-numbering, separators and indents. It
 * goes through an ODT builder for ODT files and an RTF builder for every other format. Doc and
 * Docx files are first written to a temporary file and then converted with WordConverter, while
 * ODT and RTF files are saved straight to their target path. Disposing the publication disposes
 * its documents and clears the collection.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Gibraltar.Agent;
using ZenlaNia.Garvetro.Citations.OpenDocument;
using ZenlaNia.Garvetro.Citations.Rtf;
using ZenlaNia.Drawing;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.WordProcessing.WinWord;
using FontStyle = ZenlaNia.Drawing.FontStyle;

namespace ZenlaNia.Garvetro.Citations
{
    public class RawFileFormatPublication : Publication, IDisposable
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and set through a private setter; Dispose disposes each
        /// document in it and then empties it.
        /// </summary>
        RawFileFormatCitationDocumentCollection _rawFileFormatCitationDocuments;
        bool _ignoreSequenceNumbers;
        /// <summary>
        /// Set at the start of the first Dispose call, so that later calls do nothing.
        /// </summary>
        bool _isDisposed;

        #endregion

        #region Constructors

        public RawFileFormatPublication(GarvetroEngine engine) 
            : base(engine)
        {
            RawFileFormatCitationDocuments = new RawFileFormatCitationDocumentCollection(this);
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// True as soon as any placeholder in any document is ready. False when there are no
        /// documents, no placeholders, or no ready placeholder.
        /// </summary>
        public bool HasCitations
        {
            get
            {
                foreach (RawFileFormatCitationDocument rawFileFormatCitationDocument in RawFileFormatCitationDocuments)
                {
                    foreach (RawFileFormatPlaceholder placeholder in rawFileFormatCitationDocument.RawFileFormatPlaceholders)
                    {
                        if (placeholder.IsReady)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
        
        public bool IgnoreSequenceNumbers
        {
            get { return _ignoreSequenceNumbers; }
            set { _ignoreSequenceNumbers = value; }
        }
        
        public RawFileFormatCitationDocumentCollection RawFileFormatCitationDocuments
        {
            get => _rawFileFormatCitationDocuments;
            private set => _rawFileFormatCitationDocuments = value;
        }

        #endregion
        
        void AppendBibliography(RawFileFormatCitationDocument document)
        {
            // Nothing is appended when the style suppresses the bibliography. ODT has its own
            // builder, and every other format, Doc and Docx included, takes the RTF path.
            if (CitationStyle.BibliographyRuleSet.SuppressBibliography) return;
            switch (document.FileFormat) 
            {
                case DocumentFileFormat.Odt:
                    AppendBibliographyOdt(document);
                    break;
                    
                default:
                    AppendBibliographyRtf(document);
                    break;
            }
        }
        
        void AppendBibliographyOdt(RawFileFormatCitationDocument document)
        {
            RawOpenDocumentBuilder p = new RawOpenDocumentBuilder();
            BibliographyRuleSet bibliographyRuleSet = CitationStyle.BibliographyRuleSet;
            // The heading appears only when the rule set asks for it; it has two line breaks
            // before it and one after.
            if (CitationStyle.BibliographyRuleSet.InsertBibliographyHeading)
            {
                p.Append("\r\n\r\n");
                p.AppendBibliographyHeading(CitationStyle.BibliographyRuleSet.BibliographyHeading);
                p.Append("\r\n");
            }
            // The hanging indentation and spacing after are converted through the twips unit
            // before the bibliography block opens; the RTF path writes these same rule set values
            // directly as control word arguments.
            p.BeginBibliography(new MeasurementUnitValue(MeasurementUnit.Twips.ConvertValue((float) CitationStyle.BibliographyRuleSet.HangingIndentation, MeasurementUnitType.HorizontalSpacing), MeasurementUnitType.HorizontalSpacing), MeasurementUnitType.HorizontalSpacing, new MeasurementUnitValue(MeasurementUnit.Twips.ConvertValue((float) CitationStyle.BibliographyRuleSet.SpacingAfter, MeasurementUnitType.HorizontalSpacing), MeasurementUnitType.HorizontalSpacing), MeasurementUnitType.HorizontalSpacing);
            // The main index counts only the citations that are shown, so excluded citations leave
            // no gap. Example: with citations a, b (NoBib) and c, a is numbered 1 and c is
            // numbered 2.
            int mainIndex = 0;
            string mainIndexText;
            foreach (BibliographyCitation citation in CitationManager.BibliographyCitations)
            {
                if (citation.NoBib.GetValueOrDefault(false))
                    continue;
                ++mainIndex;
                // An ordered list writes the leading text, the number and the trailing text, each
                // after the font style chosen by AppendOrderedListFontStyle. It then goes back to
                // regular style before the separating text. If the number converts to an empty
                // string, only the regular style and the separating text are written.
                switch (CitationStyle.BibliographyRuleSet.ListFormat)
                {
                    case CitationStyleListFormat.OrderedList:
                        mainIndexText = NumeralSystemConverter.IntToString(mainIndex, bibliographyRuleSet.MainIndexNumeralSystem, bibliographyRuleSet.MainIndexMinimumLength, bibliographyRuleSet.MainIndexFillMinimumLengthWith);
                        if (!string.IsNullOrEmpty(mainIndexText))
                        {
                            if (!string.IsNullOrEmpty(bibliographyRuleSet.MainIndexLeadingText))
                            {
                                AppendOrderedListFontStyle(CitationManager, p, 0);
                                p.Append(bibliographyRuleSet.MainIndexLeadingText);
                            }
                            AppendOrderedListFontStyle(CitationManager, p, 1);
                            p.Append(mainIndexText);
                            if (!string.IsNullOrEmpty(CitationStyle.BibliographyRuleSet.MainIndexTrailingText))
                            {
                                AppendOrderedListFontStyle(CitationManager, p, 2);
                                p.Append(bibliographyRuleSet.MainIndexTrailingText);
                            }
                        }
                        p.Append(FontStyle.Regular);
                        p.Append(bibliographyRuleSet.MainIndexSegregatingText);
                        break;
                        
                    // An unordered list writes its leading text and separating text together, and
                    // writes nothing when the leading text is empty.
                    case CitationStyleListFormat.UnorderedList:
                        if (!string.IsNullOrEmpty(bibliographyRuleSet.UnorderedListLeadingText))
                        {
                            p.Append(bibliographyRuleSet.UnorderedListLeadingText);
                            p.Append(bibliographyRuleSet.UnorderedListSegregatingText);
                        }
                        break;
                }
                // A citation with merged references writes one part per merged reference. Each
                // part is rendered as its own BibliographyCitation and preceded by its sub-index
                // units, and the single line break after the loop closes them as one entry.
                if (citation.HasMergedReferences)
                {
                    for (int index = 0; index < citation.MergedReferences.Count; ++index)
                    {
                        TextUnitCollection textUnitCollection = new TextUnitCollection();
                        // Sub-index units are built only when a sub-index numeral system is set.
                        // They are, in order: the leading text, optionally the main index repeated
                        // with the same minimum length and fill, the text after it, the sub-index
                        // counted from 1, and the trailing text. Example: three merged references
                        // get sub-indexes 1, 2 and 3 in the chosen system.
                        if (bibliographyRuleSet.SubIndexNumeralSystem != NumeralSystem.None)
                        {
                            if (!string.IsNullOrEmpty(bibliographyRuleSet.SubIndexLeadingText))
                                textUnitCollection.Add(new LiteralTextUnit(bibliographyRuleSet.SubIndexLeadingText, bibliographyRuleSet.SubIndexLeadingTextFontStyle));
                            if (bibliographyRuleSet.SubIndexHasRepeatedMainIndex)
                            {
                                string repeatedMainIndexText = NumeralSystemConverter.IntToString(mainIndex, NumeralSystem.None, bibliographyRuleSet.MainIndexMinimumLength, bibliographyRuleSet.MainIndexFillMinimumLengthWith);
                                textUnitCollection.Add(new LiteralTextUnit(repeatedMainIndexText, bibliographyRuleSet.SubIndexRepeatedMainIndexFontStyle));
                                if (!string.IsNullOrEmpty(bibliographyRuleSet.SubIndexTextAfterRepeatedMainIndex))
                                    textUnitCollection.Add(new LiteralTextUnit(bibliographyRuleSet.SubIndexTextAfterRepeatedMainIndex, bibliographyRuleSet.SubIndexTextAfterRepeatedMainIndexFontStyle));
                            }
                            if (bibliographyRuleSet.SubIndexNumeralSystem != NumeralSystem.None)
                                textUnitCollection.Add(new LiteralTextUnit(NumeralSystemConverter.IntToString(index + 1, bibliographyRuleSet.SubIndexNumeralSystem), bibliographyRuleSet.SubIndexFontStyle));
                            if (!string.IsNullOrEmpty(bibliographyRuleSet.SubIndexTrailingText))
                                textUnitCollection.Add(new LiteralTextUnit(bibliographyRuleSet.SubIndexTrailingText, bibliographyRuleSet.SubIndexTrailingTextFontStyle));
                        }
                        BibliographyCitation mergedCitation = new BibliographyCitation(CitationManager, citation.MergedReferences[index], false);
                        TextUnitCollection mergedCitationTextUnits = new TextUnitCollection();
                        // Every part except the last is followed by the separator. If the
                        // separator is non-blank and marked as replacing the final character,
                        // GetTextUnits is called with false and the separator is appended.
                        // Otherwise it is called with true, and the separator is appended only if
                        // non-empty.
                        if (index < citation.MergedReferences.Count - 1)
                        {
                            string multipleEntrySeparator = bibliographyRuleSet.MultipleEntrySeparator;
                            if (string.IsNullOrEmpty(multipleEntrySeparator) || string.IsNullOrEmpty(multipleEntrySeparator.Trim()) || !bibliographyRuleSet.MultipleEntrySeparatorReplacesFinalCharacter)
                            {
                                mergedCitationTextUnits = mergedCitation.GetTextUnits(true);
                                if (!string.IsNullOrEmpty(multipleEntrySeparator))
                                    mergedCitationTextUnits.Add(new LiteralTextUnit(bibliographyRuleSet.MultipleEntrySeparator, bibliographyRuleSet.MultipleEntrySeparatorFontStyle));
                            }
                            else
                            {
                                mergedCitationTextUnits = mergedCitation.GetTextUnits(false);
                                mergedCitationTextUnits.Add(new LiteralTextUnit(bibliographyRuleSet.MultipleEntrySeparator, bibliographyRuleSet.MultipleEntrySeparatorFontStyle));
                            }
                        }
                        else if (bibliographyRuleSet.MultipleEntrySeparatorReplacesFinalCharacter && !string.IsNullOrEmpty(bibliographyRuleSet.MultipleEntrySeparator))
                        {
                            mergedCitationTextUnits = mergedCitation.GetTextUnits(false);
                            mergedCitationTextUnits.Add(new LiteralTextUnit(bibliographyRuleSet.MultipleEntrySeparator, bibliographyRuleSet.MultipleEntrySeparatorFontStyle));
                        }
                        else
                            mergedCitationTextUnits = mergedCitation.GetTextUnits(true);
                        p.Append(textUnitCollection);
                        p.Append(mergedCitationTextUnits);
                    }
                }
                else
                    p.Append(citation.GetTextUnits());
                p.Append("\r\n");
            }
            // The finished builder is emitted into an empty range at the current end of the
            // document, so the bibliography follows all existing text.
            int offset = document.FormattableDocument.Range.End;
            document.FormattableDocument.GetRange(offset, offset).Emit(p);
        }
        
        
        void AppendBibliographyRtf(RawFileFormatCitationDocument document)
        {
            RawRtfBuilder p = new RawRtfBuilder();
            BibliographyRuleSet bibliographyRuleSet = CitationStyle.BibliographyRuleSet;
            // A line break, a paragraph format reset and a page break come first, so the
            // bibliography starts on a new page with reset paragraph formatting.
            p.Append("\r\n");
            p.Append(RtfControlWord.ResetParagraphFormat);
            p.Append(RtfControlWord.PageBreak);
            if (CitationManager.CitationStyle.BibliographyRuleSet.InsertBibliographyHeading)
            {
                // The heading is written bold at size 24 inside its own group. Two line breaks
                // follow, then a reset to regular style before the group closes.
                p.BeginGroup();
                p.Append(RtfControlWord.ResetParagraphFormat);
                p.Append(FontStyle.Bold);
                p.Append(RtfControlWord.FontSize, 24);
                p.Append(CitationManager.CitationStyle.BibliographyRuleSet.BibliographyHeading);
                p.Append("\r\n");
                p.Append("\r\n");
                p.Append(RtfControlWord.ResetParagraphFormat);
                p.Append(FontStyle.Regular);
                p.EndGroup();
            }
            p.BeginGroup();
            int mainIndex = 0;
            string mainIndexText;
            foreach (BibliographyCitation citation in CitationManager.BibliographyCitations)
            {
                if (citation.NoBib.GetValueOrDefault(false))
                    continue;
                ++mainIndex;
                // These settings are written again for each entry. A positive hanging indentation
                // h gives left indent h and first-line indent -h, so the first line starts left of
                // the rest; for example, h = 360 writes 360 and -360. A negative value writes only
                // a positive first-line indent, so the first line starts right of the rest; zero
                // writes neither.
                if (bibliographyRuleSet.HangingIndentation > 0)
                {
                    p.Append(RtfControlWord.LeftIndent, bibliographyRuleSet.HangingIndentation);
                    p.Append(RtfControlWord.FirstLineIndent, -bibliographyRuleSet.HangingIndentation);
                }
                else if (bibliographyRuleSet.HangingIndentation < 0)
                    p.Append(RtfControlWord.FirstLineIndent, -bibliographyRuleSet.HangingIndentation);
                // Spacing after is written only when it is non-zero.
                if (CitationStyle.BibliographyRuleSet.SpacingAfter != 0)
                    p.Append(RtfControlWord.SpacingAfter, bibliographyRuleSet.SpacingAfter);
                // The list prefix and the merged reference parts follow the same rules as in the
                // ODT path.
                switch (bibliographyRuleSet.ListFormat)
                {
                    case CitationStyleListFormat.OrderedList:
                        mainIndexText = NumeralSystemConverter.IntToString(mainIndex, bibliographyRuleSet.MainIndexNumeralSystem, bibliographyRuleSet.MainIndexMinimumLength, bibliographyRuleSet.MainIndexFillMinimumLengthWith);
                        if (!string.IsNullOrEmpty(mainIndexText))
                        {
                            if (!string.IsNullOrEmpty(bibliographyRuleSet.MainIndexLeadingText))
                            {
                                AppendOrderedListFontStyle(CitationManager, p, 0);
                                p.Append(bibliographyRuleSet.MainIndexLeadingText);
                            }
                            AppendOrderedListFontStyle(CitationManager, p, 1);
                            p.Append(mainIndexText);
                            if (!string.IsNullOrEmpty(bibliographyRuleSet.MainIndexTrailingText))
                            {
                                AppendOrderedListFontStyle(CitationManager, p, 2);
                                p.Append(bibliographyRuleSet.MainIndexTrailingText);
                            }
                        }
                        p.Append(FontStyle.Regular);
                        p.Append(bibliographyRuleSet.MainIndexSegregatingText);
                        break;
                    case CitationStyleListFormat.UnorderedList:
                        if (!string.IsNullOrEmpty(bibliographyRuleSet.UnorderedListLeadingText))
                        {
                            p.Append(bibliographyRuleSet.UnorderedListLeadingText);
                            p.Append(bibliographyRuleSet.UnorderedListSegregatingText);
                        }
                        break;
                }
                if (citation.HasMergedReferences)
                {
                    for (int index = 0; index < citation.MergedReferences.Count; ++index)
                    {
                        TextUnitCollection textUnitCollection = new TextUnitCollection();
                        if (bibliographyRuleSet.SubIndexNumeralSystem != NumeralSystem.None)
                        {
                            if (!string.IsNullOrEmpty(bibliographyRuleSet.SubIndexLeadingText))
                                textUnitCollection.Add(new LiteralTextUnit(bibliographyRuleSet.SubIndexLeadingText, bibliographyRuleSet.SubIndexLeadingTextFontStyle));
                            if (bibliographyRuleSet.SubIndexHasRepeatedMainIndex)
                            {
                                string repeatedMainIndexText = NumeralSystemConverter.IntToString(mainIndex, NumeralSystem.None, bibliographyRuleSet.MainIndexMinimumLength, bibliographyRuleSet.MainIndexFillMinimumLengthWith);
                                textUnitCollection.Add(new LiteralTextUnit(repeatedMainIndexText, bibliographyRuleSet.SubIndexRepeatedMainIndexFontStyle));
                                if (!string.IsNullOrEmpty(bibliographyRuleSet.SubIndexTextAfterRepeatedMainIndex))
                                    textUnitCollection.Add(new LiteralTextUnit(bibliographyRuleSet.SubIndexTextAfterRepeatedMainIndex, bibliographyRuleSet.SubIndexTextAfterRepeatedMainIndexFontStyle));
                            }
                            if (bibliographyRuleSet.SubIndexNumeralSystem != NumeralSystem.None)
                                textUnitCollection.Add(new LiteralTextUnit(NumeralSystemConverter.IntToString(index + 1, bibliographyRuleSet.SubIndexNumeralSystem), bibliographyRuleSet.SubIndexFontStyle));
                            if (!string.IsNullOrEmpty(bibliographyRuleSet.SubIndexTrailingText))
                                textUnitCollection.Add(new LiteralTextUnit(bibliographyRuleSet.SubIndexTrailingText, bibliographyRuleSet.SubIndexTrailingTextFontStyle));
                        }
                        BibliographyCitation mergedCitation = new BibliographyCitation(CitationManager, citation.MergedReferences[index], false);
                        TextUnitCollection mergedCitationTextUnits = new TextUnitCollection();
                        if (index < citation.MergedReferences.Count - 1)
                        {
                            string multipleEntrySeparator = bibliographyRuleSet.MultipleEntrySeparator;
                            if (string.IsNullOrEmpty(multipleEntrySeparator) || string.IsNullOrEmpty(multipleEntrySeparator.Trim()) || !bibliographyRuleSet.MultipleEntrySeparatorReplacesFinalCharacter)
                            {
                                mergedCitationTextUnits = mergedCitation.GetTextUnits(true);
                                if (!string.IsNullOrEmpty(multipleEntrySeparator))
                                    mergedCitationTextUnits.Add(new LiteralTextUnit(bibliographyRuleSet.MultipleEntrySeparator, bibliographyRuleSet.MultipleEntrySeparatorFontStyle));
                            }
                            else
                            {
                                mergedCitationTextUnits = mergedCitation.GetTextUnits(false);
                                mergedCitationTextUnits.Add(new LiteralTextUnit(bibliographyRuleSet.MultipleEntrySeparator, bibliographyRuleSet.MultipleEntrySeparatorFontStyle));
                            }
                        }
                        else if (bibliographyRuleSet.MultipleEntrySeparatorReplacesFinalCharacter && !string.IsNullOrEmpty(bibliographyRuleSet.MultipleEntrySeparator))
                        {
                            mergedCitationTextUnits = mergedCitation.GetTextUnits(false);
                            mergedCitationTextUnits.Add(new LiteralTextUnit(bibliographyRuleSet.MultipleEntrySeparator, bibliographyRuleSet.MultipleEntrySeparatorFontStyle));
                        }
                        else
                            mergedCitationTextUnits = mergedCitation.GetTextUnits(true);
                        p.Append(textUnitCollection);
                        p.Append(mergedCitationTextUnits);
                    }
                }
                else
                    p.Append(citation.GetTextUnits());
                // Each entry ends with a line break and a paragraph format reset, which is why the
                // indent and spacing are written again at the start of the next entry.
                p.Append("\r\n");
                p.Append(RtfControlWord.ResetParagraphFormat);
            }
            p.EndGroup();
            // The formattable document is cast to RtfDocument, so every format sent down this path
            // must hold one. The bibliography is emitted at the range returned for the end of the
            // text.
            RtfDocument formattableDocument = (RtfDocument) document.FormattableDocument;
            Rtf.StaticRange textEndRange = formattableDocument.GetTextEndRange(false);
            textEndRange.Emit(p);
        }
        
        /// <summary>
        /// Chooses the font style written before one part of the ordered list prefix: type 0 for
        /// the leading text, 1 for the number and 2 for the trailing text. Any other type writes
        /// nothing.
        /// </summary>
        static void AppendOrderedListFontStyle(CitationManager citationManager, IRawFileFormatBuilder formatBuilder, int type)
        {
            BibliographyRuleSet bibliographyRuleSet = citationManager.CitationStyle.BibliographyRuleSet;
            // If the leading text is underlined or regular, the number is regular, and the
            // trailing text is struck out or regular, each part just gets regular style.
            if ((bibliographyRuleSet.MainIndexLeadingTextFontStyle == FontStyle.Underline || bibliographyRuleSet.MainIndexLeadingTextFontStyle == FontStyle.Regular) && (bibliographyRuleSet.MainIndexFontStyle == FontStyle.Regular && (bibliographyRuleSet.MainIndexTrailingTextFontStyle == FontStyle.Strikeout || bibliographyRuleSet.MainIndexTrailingTextFontStyle == FontStyle.Regular)))
                formatBuilder.Append(FontStyle.Regular);
            else
            {
                // This method never writes underline or strikeout. For the leading text, underline
                // falls back to the number's style and strikeout writes nothing. For the trailing
                // text, strikeout falls back to the number's style and underline writes nothing.
                // For the number, underline and strikeout write nothing, and any other style is
                // written as set. Example: leading bold, number regular and trailing regular write
                // bold, then regular, then regular.
                switch (type)
                {
                    case 0:
                        FontStyle mainIndexLeadingTextFontStyle = bibliographyRuleSet.MainIndexLeadingTextFontStyle;
                        switch (mainIndexLeadingTextFontStyle)
                        {
                            case FontStyle.Strikeout:
                                break;
                            case FontStyle.Underline:
                                switch (bibliographyRuleSet.MainIndexFontStyle)
                                {
                                    case FontStyle.Underline:
                                        break;
                                    case FontStyle.Strikeout:
                                        break;
                                    default:
                                        formatBuilder.Append(bibliographyRuleSet.MainIndexFontStyle);
                                        break;
                                }
                                break;
                            default:
                                formatBuilder.Append(bibliographyRuleSet.MainIndexLeadingTextFontStyle);
                                break;
                        }
                        break;
                    case 1:
                        switch (bibliographyRuleSet.MainIndexFontStyle)
                        {
                            case FontStyle.Underline:
                                break;
                            case FontStyle.Strikeout:
                                break;
                            default:
                                formatBuilder.Append(bibliographyRuleSet.MainIndexFontStyle);
                                break;
                        }
                        break;
                    case 2:
                        FontStyle textFontStyle = citationManager.CitationStyle.BibliographyRuleSet.MainIndexTrailingTextFontStyle;
                        switch (textFontStyle)
                        {
                            case FontStyle.Strikeout:
                                FontStyle mainIndexFontStyle = citationManager.CitationStyle.BibliographyRuleSet.MainIndexFontStyle;
                                switch (mainIndexFontStyle)
                                {
                                    case FontStyle.Underline:
                                        break;
                                    case FontStyle.Strikeout:
                                        break;
                                    default:
                                        formatBuilder.Append(bibliographyRuleSet.MainIndexFontStyle);
                                        break;
                                }
                                break;
                            case FontStyle.Underline:
                                break;
                            default:
                                formatBuilder.Append(bibliographyRuleSet.MainIndexTrailingTextFontStyle);
                                break;
                        }
                        break;
                }
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }
        
        /// <summary>
        /// The flag is set first, so any later call returns without work, including the one from
        /// the finalizer. Only an explicit Dispose disposes each document and empties the
        /// collection; the finalizer path touches no documents.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _isDisposed = true;

                if (disposing)
                {
                    for (int i = 0; i < RawFileFormatCitationDocuments.Count; i++)
                        RawFileFormatCitationDocuments[i].Dispose();
                    RawFileFormatCitationDocuments.Clear();
                }
            }
        }

        ~RawFileFormatPublication()
        {
            Dispose(false);
        }

        #endregion
        
        public override void Format(BackgroundWorker backgroundWorker = null)
        {
            // Nothing is emitted, appended or saved when there are no documents, or when no
            // document has placeholders.
            if (!RawFileFormatCitationDocuments.Any()) return;

            var progressCount = 0;
            var entryCount = 0;

            foreach (var document in RawFileFormatCitationDocuments)
            {
                // Counts placeholders, not the entries inside them; this total is the denominator
                // for progress across all documents.
                entryCount += document.RawFileFormatPlaceholders.Count;
            }

            if (entryCount == 0)
                return;

            for (var i = 0; i < RawFileFormatCitationDocuments.Count; i++)
            {
                var document = RawFileFormatCitationDocuments[i];

                if (Environment.VerboseLogging)
                    if (document != null) Log.Verbose(string.Empty, "Formatting Document's Placeholders", "Formatting document {0}", document.FileName);

                // Placeholders are walked from last to first, and only the ready ones are emitted.
                for (var index = document.RawFileFormatPlaceholders.Count - 1; index >= 0; index--)
                {
                    var placeholder = document.RawFileFormatPlaceholders[index];

                    if (placeholder.IsReady)
                        placeholder.Emit();

                    // Progress advances for every placeholder, ready or not, and only when a
                    // worker is given. Example: with four placeholders across all documents, it
                    // reports 25, 50, 75 and 100.
                    if (backgroundWorker != null)
                    {
                        progressCount ++;

                        var progress = (float)progressCount / (float)entryCount * 100;

                        backgroundWorker.ReportProgressSafe((int)progress, placeholder.Text);
                    }
                }

                // The bibliography goes only into the last document, and only when the citation
                // manager has bibliography citations. It is appended after that document's
                // placeholders are emitted and before the document is saved.
                if (i == (RawFileFormatCitationDocuments.Count - 1) && CitationManager.BibliographyCitations.Any())
                {
                    AppendBibliography(document);
                }

                // A document without a file name is formatted but not saved.
                if (!string.IsNullOrEmpty(document.FileName)) SaveDocument(document, backgroundWorker);
            }
        }
        
        
        override internal IEnumerable<CitationDocument> GetCitationDocuments()
        {
            // Returns the same documents typed as CitationDocument. Cast enumerates lazily, so the
            // result reflects the collection at the time it is iterated.
            return RawFileFormatCitationDocuments.Cast<CitationDocument>();
        }
        
        public void RefreshCitationManager(BackgroundWorker backgroundWorker = null)
        {
            RefreshCitationManagerInternal(backgroundWorker);
        }
        
        public void RefreshReferenceMatches(IEnumerable<Reference> references)
        {
            // Every entry of every placeholder in every document, reached through EntriesSorted,
            // is matched against the given references.
            foreach (RawFileFormatCitationDocument rawFileFormatCitationDocument in RawFileFormatCitationDocuments)
            {
                foreach (RawFileFormatPlaceholder rawFileFormatPlaceholder in rawFileFormatCitationDocument.RawFileFormatPlaceholders)
                {
                    foreach (RawFileFormatPlaceholderEntry placeholderEntry in rawFileFormatPlaceholder.EntriesSorted)
                    {
                        placeholderEntry.FindReferenceMatches(references);
                    }
                }
            }
        }

        
        void SaveDocument(RawFileFormatCitationDocument document, BackgroundWorker backgroundWorker)
        {
            // Doc and Docx are first saved to the document's temporary file, which WordConverter
            // then writes out in the target format at SaveAsPath. ODT, RTF and any other format
            // are saved directly to SaveAsPath.
            switch (document.FileFormat)
            {
                case DocumentFileFormat.Doc:

                    document.FormattableDocument.Save(document.ConvertedRtfFormattedTempFile);

                    var docTempFile = new FileInfo(document.ConvertedRtfFormattedTempFile);
                    WordConverter.ToDoc(docTempFile, document.SaveAsPath, false, false, backgroundWorker);

                    break;

                case DocumentFileFormat.Docx:

                    document.FormattableDocument.Save(document.ConvertedRtfFormattedTempFile);

                    var docxTempFile = new FileInfo(document.ConvertedRtfFormattedTempFile);
                    WordConverter.ToDocX(docxTempFile, document.SaveAsPath, false, false, backgroundWorker);

                    break;

                case DocumentFileFormat.Odt:

                    document.FormattableDocument.Save(document.SaveAsPath);

                    break;

                case DocumentFileFormat.Rtf:
                default:

                    document.FormattableDocument.Save(document.SaveAsPath);

                    break;
            }
        }
    }
}
