/*
 * Turns a placeholder's text range in a raw-format citation document into citation entries, and
 * renders an RTF preview of the placeholder in its surrounding text. Parse reads the range text
 * and runs one regex over it. Each brace block it matches becomes an entry in the lazily built
 * EntriesSorted collection, and each entry is then matched against the given references.
 * GetPreviewRtf cuts a character window around the range and collects neighbouring placeholders
 * from the same story that overlap it. It then writes the text pieces and each placeholder's
 * citation in order through InsertCitation and InsertRtf, which set the highlight colours. Text
 * stays null until Parse runs, and AssignEntry only works while no entries exist.
 */
using Aspose.Words;
using Aspose.Words.Saving;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ZenlaNia.Garvetro.Citations.Rtf;
using ZenlaNia.Garvetro.Metadata;
using Gibraltar.Agent;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Citations
{
  /// <summary>
  /// Abstract base for placeholders in raw-format documents; the capitalization checks below treat
  /// a placeholder at offset 0 differently when the instance is an RtfPlaceholder.
  /// </summary>
  public abstract class RawFileFormatPlaceholder : Placeholder
  {
    #region Fields

    /// <summary>
    /// Each match is one brace block: an optional quoted prefix, a short title, then either a year
    /// or '#' with a sequence number and an optional D/I/S/C letter, an optional ": pages" part,
    /// any number of slash switches and an optional quoted suffix. Quotes preceded by a backslash
    /// do not end the prefix or suffix. The year must start with 1 or 2 and its second digit must
    /// be 0 or 4 to 9. For example "{Smith2010: 12-14 /nobib}" gives ShortTitle "Smith", Year 2010,
    /// PageRange "12-14" and NoBib.
    /// </summary>
    private static Regex _placeholderEntryDetailsRegex = new Regex(@"\{\s*((?<!\\)[""«“„](?<Prefix>.*?)(?<!\\)[""»”“]\s*)?(?<ShortTitle>[^\{]*?)((?<Year>[12][0456789]\d{2})|\#(?<SequenceNumber>\d+)(?<QuotationType>D|I|S|C)?)?( *: *(?<PageRange>.*?))? *((?<BibCit>/bibcit *)|(?<TextCit>/textcit *)|(?<FootCit>/footcit *)|(?<PersonOnly>/persononly *)|(?<YearOnly>/yearonly *)|(?<NoPar>/nopar *)|(?<NoBib>/nobib *)|(?<BibOnly>/bibonly *)|(?<PagePar>/page§ *)|(?<PageCol>/pagecol *)|(?<PageMargin>/pagemargin *)|(?<PageOther>/pageother *)|(?<PageRoman>/pageroman *)|(?<PageRomanUC>/pageromanuc *)|(?<Option1>(/option1|/opt1) *)|(?<Option2>(/option2|/opt2) *)|(?<Option3>(/option3|/opt3) *))*\s*((?<!\\)[""«“„](?<Suffix>.*?)(?<!\\)[""»”“]\s*)?\}", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
    /// <summary>
    /// Matches leading whitespace; it trims the start of the preview text before a placeholder.
    /// </summary>
    private static Regex _textBeforeRegex = new Regex(@"^\s+");

    /// <summary>
    /// Raw text of the range as read by Parse; null until Parse has run.
    /// </summary>
    private string _text;

    /// <summary>
    /// Built on first access through EntriesSorted; Parse sets it back to null so that a second
    /// parse starts from an empty collection.
    /// </summary>
    private RawFileFormatPlaceholderEntryCollection _entriesSorted;

    #endregion

    #region Constructors

    /// <summary>
    /// Only stores the document and range; entries and Text exist only after Parse is called.
    /// </summary>
    internal RawFileFormatPlaceholder(RawFileFormatCitationDocument document, IDynamicRange range)
    {
      RawFileFormatCitationDocument = document;
      DynamicRange = range;
    }

    #endregion

    #region Properties

    internal IDynamicRange DynamicRange { get; private set; }

    /// <summary>
    /// Creates the collection on first read, so the value is never null, even before Parse.
    /// </summary>
    public RawFileFormatPlaceholderEntryCollection EntriesSorted
    {
      get
      {
        if (_entriesSorted == null)
          _entriesSorted = new RawFileFormatPlaceholderEntryCollection(this);
        return _entriesSorted;
      }
    }

    /// <summary>
    /// Returns the 1-based position of this story among the document's footnotes, or -1 when the
    /// range is not in a footnote; setting the value always throws.
    /// </summary>
    public override int FootnoteIndex
    {
      get { return DynamicRange.StoryRange.StoryRangeType == StoryRangeType.Footnote ? DynamicRange.StoryRange.Document.Footnotes.IndexOf(DynamicRange.StoryRange) + 1 : -1; }
      set { throw new NotSupportedException(); }
    }

    public override string FootnoteReference
    {
      // Outside footnotes this gives "-1", because it reuses FootnoteIndex.
      get { return FootnoteIndex.ToString(); }
      set { throw new NotSupportedException(); }
    }

    public override bool IsInsideBrackets
    {
      get { return DynamicRange.IsInsideBrackets; }
    }

    public override bool IsInsideParentheses
    {
      get { return DynamicRange.IsInsideParentheses; }
    }

    public override bool IsInsideSlashes
    {
      get { return DynamicRange.IsInsideSlashes; }
    }

    internal override bool IsFollowedByPunctuation
    {
      // Reads the single character after the range, and only when the range ends before the story
      // does. IndexOfAny returning 0 means that character is '.', ',', ';' or ':'.
      get { return DynamicRange.End < DynamicRange.StoryRange.Range.End && DynamicRange.StoryRange.GetRange(DynamicRange.End, DynamicRange.End + 1).Text.IndexOfAny(new[] { '.', ',', ';', ':' }) == 0; }
    }

    public override bool IsReady
    {
      get
      {
        // A placeholder with no entries is never ready; otherwise every entry needs a matched
        // reference.
        if (!EntriesSorted.Any())
          return false;
        foreach (RawFileFormatPlaceholderEntry entry in EntriesSorted)
        {
          if (entry.Reference == null)
            return false;
        }
        return true;
      }
    }

    public override Publication Publication
    {
      get { return RawFileFormatCitationDocument.Publication; }
    }

    public RawFileFormatCitationDocument RawFileFormatCitationDocument { get; private set; }

    public override StoryRangeType StoryRangeType
    {
      get { return DynamicRange.StoryRange.StoryRangeType; }
    }

    /// <summary>
    /// Gets the matched text of the current Placeholder.
    /// </summary>
    public string Text
    {
      get { return _text; }
    }

    #endregion

    #region Methods

    public RawFileFormatPlaceholderEntry AssignEntry(Reference reference)
    {
      // Rejects a null reference, and also rejects the call when parsed or assigned entries
      // already exist.
      if (reference == null)
        throw new ArgumentNullException("reference");
      if (EntriesSorted.Any())
        throw new InvalidOperationException("This method is only valid if the Placeholder has no Entries yet.");
      // The single manual entry carries the whole placeholder text rather than one regex match;
      // RemoveAssignedEntry undoes it.
      var entry = new RawFileFormatPlaceholderEntry(this, _text);
      entry.Reference = reference;
      entry.IsManuallyAssigned = true;
      EntriesSorted.Add(entry);
      return entry;
    }

    public override IEnumerable<PlaceholderEntry> GetEntries()
    {
      return EntriesSorted.Cast<PlaceholderEntry>();
    }

    /// <summary>
    /// Gets an RTF-preview containing the placeholder.
    /// </summary>
    /// <param name="charsBeforeAndAfter">The characters to be added at the beginning and end.</param>
    public string GetPreviewRtf(RawFileFormatPlaceholderEntry entry, int charsBeforeAndAfter)
    {
      // Builds a preview in which up to charsBeforeAndAfter characters of the story on each side
      // surround the placeholder. Any placeholder that overlaps this window is rendered as its
      // citation instead of its raw text. Any exception is logged and turns into empty RTF, so
      // callers never see a throw.
      try
      {
        #region Determine surrounding placeholders (NOTE: relevant if footnotes/textboxes are involved)
        int start = DynamicRange.Start;
        int end = DynamicRange.End;
        // The window is clamped to the story bounds. For example, with start 5, end 40, a story
        // end of 100 and 20 characters requested, modifiedStart is 5, startText is 0, modifiedEnd
        // is 20 and endText is 60.
        int modifiedStart = Math.Min(start, charsBeforeAndAfter);
        int modifiedEnd = Math.Min(DynamicRange.StoryRange.Range.End - end, charsBeforeAndAfter);
        int startText = start - modifiedStart;
        int endText = end + modifiedEnd;
        // Set by InsertCitation to 1 when a vanished placeholder sat between two spaces, so that
        // the following space is skipped and only one remains.
        int textLengthAdded = 0; // Added-characters counter
        List<RawFileFormatPlaceholder> surroundingPlaceholdersBefore = new List<RawFileFormatPlaceholder>();
        List<RawFileFormatPlaceholder> surroundingPlaceholdersAfter = new List<RawFileFormatPlaceholder>();
        // A fresh document written in the default font; the footnote heading below shows the same
        // 1-based number as FootnoteIndex.
        var document = System.RtfUtility.CreateDocument();
        var builder = new DocumentBuilder(document);
        builder.Font.Name = Environment.DefaultFont.Name;
        builder.Font.Size = Environment.DefaultFont.SizeInPoints;
        if (StoryRangeType == StoryRangeType.Footnote)
        {
          int footnoteIndex = DynamicRange.StoryRange.Document.Footnotes.IndexOf(DynamicRange.StoryRange);
          footnoteIndex++;
          builder.Underline = Underline.Single;
          builder.Writeln(string.Format("{0} {1}", Strings.PreviewRtfFootnote, footnoteIndex));
          builder.Underline = Underline.None;
          builder.Writeln();
        }
        // Walks backwards from this placeholder's position in the document list and keeps the
        // earlier placeholders whose end lies inside the window. The walk stops at the first one
        // that ends before the window or lies in another story, which relies on the list being in
        // document order. Insert(0) keeps the collected ones in document order.
        for (int l = RawFileFormatCitationDocument.RawFileFormatPlaceholders.IndexOf(this) - 1; l >= 0; l--)
        {
          RawFileFormatPlaceholder stuff = RawFileFormatCitationDocument.RawFileFormatPlaceholders[l];
          if (stuff.DynamicRange.End > startText)
          {
            if (stuff.DynamicRange.StoryRange == DynamicRange.StoryRange)
            {
              surroundingPlaceholdersBefore.Insert(0, stuff);
            }
            else
              break;
          }
          else
            break;
        }
        // Same walk forwards: later placeholders are kept while they start before the window end
        // in the same story.
        for (int l = RawFileFormatCitationDocument.RawFileFormatPlaceholders.IndexOf(this) + 1; l < RawFileFormatCitationDocument.RawFileFormatPlaceholders.Count; l++)
        {
          RawFileFormatPlaceholder stuff = RawFileFormatCitationDocument.RawFileFormatPlaceholders[l];
          if (stuff.DynamicRange.Start < endText)
          {
            if (stuff.DynamicRange.StoryRange == DynamicRange.StoryRange)
            {
              surroundingPlaceholdersAfter.Add(stuff);
            }
            else
              break;
          }
          else
            break;
        }
        // The text is read before startText is decremented. The later offset arithmetic subtracts
        // length1StartPiece to make up for that one-character shift.
        string textBefore = DynamicRange.StoryRange.GetRange(startText, start).Text;
        if (startText > 0)
        {
          startText--;
        }
        #endregion

        #region Textbox itself
        // With no neighbours before, leading whitespace is trimmed. The ellipsis appears only when
        // the window does not start at the story start.
        if (!surroundingPlaceholdersBefore.Any())
        {
          textBefore = _textBeforeRegex.Replace(textBefore, string.Empty);
          if (!string.IsNullOrEmpty(textBefore))
          {
            if (startText > 0)
            {
              builder.Write("... ");
            }
            builder.Write(textBefore);
          }
        }
        else
        {
          if (startText > 0)
          {
            builder.Write("... ");
          }
          int textStart = startText;
          int firstPlaceholder = 0;
          RawFileFormatPlaceholder placeholder;
          // The first neighbour starts before the window, so it is only partly visible. Its whole
          // citation is rendered, and the text resumes after its end, plus the space that may be
          // skipped.
          if (surroundingPlaceholdersBefore[0].DynamicRange.Start < startText)
          {
            placeholder = surroundingPlaceholdersBefore[0];
            textLengthAdded = 0;
            InsertCitation(builder, placeholder, null, ref textLengthAdded);
            textStart = placeholder.DynamicRange.End + textLengthAdded;
            firstPlaceholder++;
          }
          //Text from textbox
          for (int j = firstPlaceholder; j < surroundingPlaceholdersBefore.Count; j++)
          {
            placeholder = surroundingPlaceholdersBefore[j];
            // Offsets into textBefore are relative to the window start, and length1StartPiece
            // removes the one-character shift applied above.
            int start2 = textStart - startText;
            int length1StartPiece = 0;
            if (startText != 0)
            {
              length1StartPiece = 1;
            }

            // Clamped at zero so that adjacent placeholders, with no text between them, write
            // nothing.
            int length2Text = Math.Max(0, placeholder.DynamicRange.Start - textStart - length1StartPiece);
            if (length2Text != 0)
            {
              // Only the piece at the window start is stripped; the offsets count the untrimmed text.
              builder.Write(j == 0 ? _textBeforeRegex.Replace(textBefore.Substring(start2, length2Text), string.Empty) : textBefore.Substring(start2, length2Text));
              textLengthAdded = 0;
            }
            InsertCitation(builder, placeholder, null, ref textLengthAdded);
            // The next text piece starts after this neighbour's end, moved by the skipped space
            // and by the start shift.
            textStart = placeholder.DynamicRange.End + textLengthAdded - length1StartPiece;
          }
          int start1 = textStart - startText;
          // Writes whatever textBefore holds between the last neighbour and this placeholder.
          builder.Write(textBefore.Substring(start1));
        }
        textLengthAdded = 0;
        // This placeholder is rendered with the selected entry. If it vanishes between two spaces,
        // textLengthAdded becomes 1 and the text after starts one character later.
        InsertCitation(builder, this, entry, ref textLengthAdded); // Insert citation of placeholder itself
        #endregion

        #region Text after
        // Text after the placeholder up to the window end, with a possible duplicate space already
        // skipped.
        string textAfter = DynamicRange.StoryRange.GetRange(end + textLengthAdded, endText).Text; // Text from textbox
        if (!surroundingPlaceholdersAfter.Any())
        {
          if (!string.IsNullOrEmpty(textAfter))
          {
            builder.Write(textAfter);
            // The trailing ellipsis is added only when the window stops before the story end.
            if (endText < DynamicRange.StoryRange.Range.End)
            {
              builder.Write(" ...");
            }
          }
        }
        else
        {

          // start1 is the story offset at which textAfter begins; each piece is cut from textAfter
          // relative to it.
          int textStart = end + textLengthAdded;
          int start1 = textStart;
          for (int j = 0; j < surroundingPlaceholdersAfter.Count; j++)
          {
            RawFileFormatPlaceholder placeholder = surroundingPlaceholdersAfter[j];
            int start2 = textStart - start1;
            int length = placeholder.DynamicRange.Start - textStart;
            builder.Write(textAfter.Substring(start2, length));
            textLengthAdded = 0;
            InsertCitation(builder, placeholder, null, ref textLengthAdded);
            textStart = placeholder.DynamicRange.End + textLengthAdded;
          }
          int start3 = textStart - start1;
          // The last neighbour may end at or past the window end, so the remaining text is written
          // only if textAfter extends beyond that point.
          if (textAfter.Length > start3)
          {
            builder.Write(textAfter.Substring(start3));
          }
          if (endText < DynamicRange.StoryRange.Range.End)
          {
            builder.Write(" ...");
          }
        }
        #endregion
        return System.RtfUtility.DocumentToRtf(document);
      }
      catch (Exception ex)
      {
        // Any failure in range reading, offset arithmetic or RTF conversion yields an empty RTF
        // preview instead of an exception.
        Log.Warning(ex, String.Empty, ex.Message, null);
        return System.RtfUtility.GetEmptyRtf();
      }
    }

    /// <summary>
    /// Renders one placeholder into the preview. A ready placeholder shows the citations of its
    /// printing entries; a placeholder that is not ready shows its raw text, in red for this one
    /// and grey for neighbours. Green marks this placeholder, or only the selected entry when one
    /// is given. omitCharsAtEnd is only ever set to 1, never reset, so callers zero it before each
    /// call.
    /// </summary>
    private void InsertCitation(DocumentBuilder builder, RawFileFormatPlaceholder placeholder, RawFileFormatPlaceholderEntry entry, ref int omitCharsAtEnd)
    {
      if (placeholder.IsReady)
      {
        if (placeholder == this)
        {
          PlaceholderEntryCollection printingEntries = placeholder.GetPrintingEntries(); // Formatted entries
          // No printing entries means nothing visible is printed, so a space or spacing handling
          // stands in for the citation.
          if (!printingEntries.Any())
          {
            #region Print space or placeholder text
            // A bib-only entry gets a green space so that the selected position stays visible in
            // the preview.
            if (entry != null && entry.BibOnly)
            {
              string textRtf = System.RtfUtility.PlainTextToRtf(" ");
              this.InsertRtf(builder, textRtf, Color.FromArgb(0, 255, 0));
            }
            else
            {
              IStaticRange textBeforeCitation = null;
              IStaticRange textAfterCitation = null;
              if (placeholder.DynamicRange.Start > 0)
              {
                textBeforeCitation = placeholder.DynamicRange.StoryRange.GetRange(placeholder.DynamicRange.Start - 1, placeholder.DynamicRange.Start);
              }
              if (placeholder.DynamicRange.End < placeholder.DynamicRange.StoryRange.Range.End)
              {
                textAfterCitation = placeholder.DynamicRange.StoryRange.GetRange(placeholder.DynamicRange.End, placeholder.DynamicRange.End + 1);
              }
              // A placeholder that prints nothing and sits between two spaces would leave a double
              // space, so the caller is told to skip one.
              if (textBeforeCitation != null && textAfterCitation != null && textBeforeCitation.Text == " " && textAfterCitation.Text == " ")
              {
                omitCharsAtEnd = 1;
              }
            }
            #endregion
          }
          else
          {
            #region Find entrypanel and insert plain test if not found (or insert citation)
            foreach (PlaceholderEntry item in printingEntries)
            {
              PlaceholderEntry placeholderEntry = item; // Formatted text entry (optionally entry)

              PlaceholderCitation citation = placeholderEntry.GetCitation();
              // Entries without a citation add nothing to the preview.
              if (citation == null)
                continue;

              RawRtfBuilder rtfBuilder = RawRtfBuilder.Create(citation);

              // When no RTF builder exists for the citation, a grey space stands in for it.
              if (rtfBuilder == null)
              {
                string textRtf = System.RtfUtility.PlainTextToRtf(" ");
                this.InsertRtf(builder, textRtf, Color.FromArgb(192, 192, 192));
              }
              else
              {
                // With no selected entry, such as when rendering from a textbox, all of this
                // placeholder's citations are green. With an entry given, only that entry's
                // citation is green and the others are grey.
                if (entry == null) //not entry panel but a textbox
                {
                  this.InsertRtf(builder, rtfBuilder.Wrap(), Color.FromArgb(0, 255, 0));
                }
                else
                {
                  this.InsertRtf(builder, rtfBuilder.Wrap(), placeholderEntry == entry ? Color.FromArgb(0, 255, 0) : Color.FromArgb(192, 192, 192));
                }
              }
            }
            #endregion
          }
        }
        else
        {
          builder.Font.HighlightColor = Color.FromArgb(192, 192, 192); // Other placeholders highlighting
          PlaceholderEntryCollection printingEntries = placeholder.GetPrintingEntries(); // Entries to be printed
          if (!printingEntries.Any())
          {
            #region No entries found -> if bibonly insert space
            // IsReady guarantees at least one entry, so First() does not fail here.
            if (placeholder.GetEntries().First().BibOnly)
            {
              string textRtf = System.RtfUtility.PlainTextToRtf(" ");
              this.InsertRtf(builder, textRtf, Color.FromArgb(192, 192, 192));
            }
            else
            {
              IStaticRange textBeforeCitation = null;
              IStaticRange textAfterCitation = null;
              if (placeholder.DynamicRange.Start > 0)
              {
                textBeforeCitation = placeholder.DynamicRange.StoryRange.GetRange(placeholder.DynamicRange.Start - 1, placeholder.DynamicRange.Start);
              }
              if (placeholder.DynamicRange.End < placeholder.DynamicRange.StoryRange.Range.End)
              {
                textAfterCitation = placeholder.DynamicRange.StoryRange.GetRange(placeholder.DynamicRange.End, placeholder.DynamicRange.End + 1);
              }
              if (textBeforeCitation != null && textAfterCitation != null && textBeforeCitation.Text == " " && textAfterCitation.Text == " ")
              {
                omitCharsAtEnd = 1;
              }
            }
            #endregion
          }
          else
          {
            #region Find entrypanel and insert plain test if not found
            foreach (PlaceholderEntry item in printingEntries)
            {
              PlaceholderEntry placeholderEntry = item; // Formatted text entry (optionally entry)

              PlaceholderCitation citation = placeholderEntry.GetCitation();
              if (citation == null)
                continue;

              RawRtfBuilder rtfBuilder = RawRtfBuilder.Create(citation);

              if (rtfBuilder == null)
              {
                string textRtf = System.RtfUtility.PlainTextToRtf(" ");
                this.InsertRtf(builder, textRtf, Color.FromArgb(192, 192, 192));
              }
              else
              {
                this.InsertRtf(builder, rtfBuilder.Wrap(), Color.FromArgb(192, 192, 192));
              }
            }
            #endregion
          }
        }
      }
      else
      {
        // Not ready: the raw placeholder text is written, in red for this placeholder and in grey
        // for neighbours.
        if (placeholder == this)
        {
          #region Keep placeholder itself with red highlighting
          builder.Font.HighlightColor = Color.FromArgb(255, 0, 0);
          #endregion
        }
        else
        {
          #region Keep placeholder grey highlighting
          builder.Font.HighlightColor = Color.FromArgb(192, 192, 192);
          #endregion
        }
        builder.Write(placeholder.DynamicRange.Text);
      }
      // Restores the default font and clears the highlight so that text written afterwards is
      // plain.
      builder.Font.Name = Environment.DefaultFont.Name;
      builder.Font.Size = Environment.DefaultFont.SizeInPoints;
      builder.Font.HighlightColor = Color.Empty;
    }

    private void InsertRtf(DocumentBuilder builder, string rtf, Color highlightColor)
    {
      #region Create output paragraphs
      // Converts the RTF to a document. The runs of the first paragraph are appended to the
      // current paragraph, each further paragraph follows a paragraph break, and each copied run
      // gets the highlight unless it is Color.Empty.
      Document doc = System.RtfUtility.RtfToDocument(rtf, null, false);
      // An RTF string with no sections inserts nothing; otherwise the first section is taken to
      // have at least one paragraph.
      if (doc.Sections.Count > 0)
      {
        #region Insert citation
        foreach (Run run in doc.Sections[0].Body.Paragraphs[0].Runs)
        {
          // Imported with destination styles, then given the default font so that citations match
          // the surrounding preview text.
          Run runCopy = (Run)builder.Document.ImportNode(run, true, ImportFormatMode.UseDestinationStyles);
          if (builder.CurrentParagraph.Runs.Count == 0)
          {
            builder.CurrentParagraph.Runs.Add(runCopy);
            if (highlightColor != Color.Empty) runCopy.Font.HighlightColor = highlightColor;
            runCopy.Font.Name = Environment.DefaultFont.Name;
            runCopy.Font.Size = Environment.DefaultFont.SizeInPoints;
          }
          else
          {
            Run lastRunCopy = builder.CurrentParagraph.Runs[builder.CurrentParagraph.Runs.Count - 1];
            // Appending after the last run keeps the run order of the source paragraph.
            runCopy = (Run)lastRunCopy.ParentNode.InsertAfter(runCopy, lastRunCopy);
            if (highlightColor != Color.Empty) runCopy.Font.HighlightColor = highlightColor;
            runCopy.Font.Name = Environment.DefaultFont.Name;
            runCopy.Font.Size = Environment.DefaultFont.SizeInPoints;
          }
        }
        #endregion

        #region Insert paragraphs
        for (int i = 1; i < doc.Sections[0].Body.Paragraphs.Count; i++)
        {
          builder.InsertBreak(BreakType.ParagraphBreak);
          Paragraph paragraph = (Paragraph)doc.Sections[0].Body.Paragraphs[i];
          foreach (Run run in paragraph.Runs)
          {
            Run runCopy = (Run)builder.Document.ImportNode(run, true, ImportFormatMode.UseDestinationStyles);

            if (builder.CurrentParagraph.Runs.Count == 0)
            {
              builder.CurrentParagraph.Runs.Add(runCopy);
              if (highlightColor != Color.Empty) runCopy.Font.HighlightColor = highlightColor;
            }
            else
            {
              Run lastRunCopy = builder.CurrentParagraph.Runs[builder.CurrentParagraph.Runs.Count - 1];
              runCopy = (Run)lastRunCopy.ParentNode.InsertAfter(runCopy, lastRunCopy);
              if (highlightColor != Color.Empty) runCopy.Font.HighlightColor = highlightColor;
              runCopy.Font.Name = Environment.DefaultFont.Name;
              runCopy.Font.Size = Environment.DefaultFont.SizeInPoints;
            }
          }
        }
        #endregion
      }
      #endregion
      // Moves the builder to the end so that later Write calls continue after the inserted runs.
      builder.MoveToDocumentEnd();
    }

    internal override bool NeedsCharacterCasingForFootnoteCitation(AutoFirstLetterCapitalization autoFirstLetterCapitalization)
    {
      // In the two footnote modes, the result is true only when nothing but spaces, non-breaking
      // spaces or tabs precedes the placeholder in the story. In Always mode, it is also true when
      // the nearest non-blank character before it is '.', '!', '?' or ':'. Every other mode gives
      // false.
      switch (autoFirstLetterCapitalization)
      {
        case AutoFirstLetterCapitalization.StartTextInFootnotesForLiteralElements:
        case AutoFirstLetterCapitalization.StartTextInFootnotesForAllElements:
          {
            int start = DynamicRange.Start;
            // An RtfPlaceholder at the very start of its story never needs casing.
            if (start == 0 && this is RtfPlaceholder)
              return false;
            string fullText = DynamicRange.StoryRange.Text;
            string footnoteIndex = FootnoteIndex.ToString();
            // A leading footnote number is stripped and start is shifted by its length. For
            // example, in the story "3 {Smith2010}" start 2 becomes 1, fullText[0] is a space, and
            // the result is true.
            if (fullText.StartsWith(footnoteIndex))
            {
              fullText = fullText.Substring(footnoteIndex.Length);
              start = start - footnoteIndex.Length;
            }
            char actualChar;
            for (int i = start - 1; i >= 0; i--)
            {
              actualChar = fullText[i];

              switch (actualChar)
              {
                case ' ':    // SPACE
                case '\u00A0': // NON-BREAKING SPACE
                case '\t':   // TAB
                  break;
                default:
                  return false;
              }
            }
            // If the loop finds no other character, including the case where start ends up at or
            // below zero, the placeholder opens the footnote text.
            return true;
          }
        case AutoFirstLetterCapitalization.Always:
          {
            int start = DynamicRange.Start;
            if (start == 0 && this is RtfPlaceholder)
              return false;
            string fullText = DynamicRange.StoryRange.Text;
            string footnoteIndex = FootnoteIndex.ToString();
            if (fullText.StartsWith(footnoteIndex))
            {
              fullText = fullText.Substring(footnoteIndex.Length);
              start = start - footnoteIndex.Length;
            }
            char actualChar;
            for (int i = start - 1; i >= 0; i--)
            {
              actualChar = fullText[i];
              switch (actualChar)
              {
                case ' ':    // SPACE
                case '\u00A0': // NON-BREAKING SPACE
                case '\t':   // TAB
                  break;
                case '.':
                case '!':
                case '?':
                case ':':
                  return true;
                default:
                  return false;
              }
            }
            return true;
          }
        default:
          return false;
      }
    }

    internal override bool NeedsCharacterCasingForInTextCitation()
    {
      // A placeholder at offset 0 gives false, as does reaching the story start while scanning
      // back.
      int start = DynamicRange.Start;
      if (start == 0)
        return false;
      var fullText = DynamicRange.StoryRange.Text;

      // Scans back over spaces and non-breaking spaces but not tabs. For example, "end. {X}" gives
      // true, and "see {X}" stops at 'e' and gives false.
      for (int i = start - 1; i >= 0; i--)
      {
        var actualChar = fullText[i];

        switch (actualChar)
        {
          case '.':
          case '!':
          case '?':
          case ':':
            return true;
          case ' ':    // SPACE
          case '\u00A0': // NON-BREAKING SPACE
            break;
          default:
            return false;
        }
      }
      return false;
    }

    internal void Parse(IEnumerable<Reference> references)
    {
      // Reads the current range text each time, so calling Parse again after an edit rebuilds
      // every entry.
      _text = DynamicRange.Text;
      _entriesSorted = null;

      MatchCollection matches = _placeholderEntryDetailsRegex.Matches(_text);
      // Entries are created in match order; text outside brace blocks produces no entry.
      foreach (Match match in matches)
      {
        var entry = new RawFileFormatPlaceholderEntry(this, match.Value);
        EntriesSorted.Add(entry);

        entry.Prefix = match.Groups["Prefix"].Value;
        // A non-empty prefix switches off the standard prefix, and the suffix below works the same
        // way.
        if (!string.IsNullOrEmpty(entry.Prefix))
          entry.UseStandardPrefix = false;
        entry.ShortTitle = match.Groups["ShortTitle"].Value;
        string value = match.Groups["Year"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          // The regex guarantees exactly four digits, so the parse of the year succeeds.
          entry.Year = int.Parse(value);
        }
        value = match.Groups["SequenceNumber"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.SequenceNumber = int.Parse(value);
        }
        value = match.Groups["QuotationType"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          // The comparison is case-sensitive, so a letter that is not one of these four leaves
          // QuotationType unchanged.
          switch (value)
          {
            case "D":
              entry.QuotationType = QuotationType.DirectQuotation;
              break;
            case "I":
              entry.QuotationType = QuotationType.IndirectQuotation;
              break;
            case "S":
              entry.QuotationType = QuotationType.Summary;
              break;
            case "C":
              entry.QuotationType = QuotationType.Comment;
              break;
          }
        }
        // When several rule-set switches are given, the later assignment wins: /bibcit beats
        // /textcit, which beats /footcit.
        value = match.Groups["FootCit"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.RuleSetOverride = RuleSetOverride.Footcit;
        }

        value = match.Groups["TextCit"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.RuleSetOverride = RuleSetOverride.Textcit;
        }

        value = match.Groups["BibCit"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.RuleSetOverride = RuleSetOverride.Bibcit;
        }

        value = match.Groups["YearOnly"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.YearOnly = true;
        }

        value = match.Groups["PersonOnly"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.PersonOnly = true;
        }

        value = match.Groups["NoPar"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.NoPar = true;
        }

        value = match.Groups["NoBib"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.NoBib = true;
        }
        value = match.Groups["BibOnly"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.BibOnly = true;
        }

        value = match.Groups["Option1"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.Option1 = true;
        }

        value = match.Groups["Option2"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.Option2 = true;
        }

        value = match.Groups["Option3"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          entry.Option3 = true;
        }
        // Among the page-kind switches the last check wins: /pagecol beats /page§, which beats
        // /pagemargin, which beats /pageother.
        var numberingType = NumberingType.None;
        bool useNumberingTypeOfParentDocument = false;
        value = match.Groups["PageOther"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          numberingType = NumberingType.Other;
          useNumberingTypeOfParentDocument = true;
        }

        value = match.Groups["PageMargin"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          numberingType = NumberingType.Margin;
          useNumberingTypeOfParentDocument = true;
        }

        value = match.Groups["PagePar"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          numberingType = NumberingType.Par;
          useNumberingTypeOfParentDocument = true;
        }

        value = match.Groups["PageCol"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          numberingType = NumberingType.Col;
          useNumberingTypeOfParentDocument = true;
        }

        var numeral = NumeralSystem.Arabic;
        value = match.Groups["PageRoman"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          numeral = NumeralSystem.RomanLC;
        }
        // /pageromanuc beats /pageroman when both are present.
        value = match.Groups["PageRomanUC"].Value;
        if (!string.IsNullOrEmpty(value))
        {
          numeral = NumeralSystem.RomanUC;
        }
        // The page text is parsed first. The numbering kind and numeral system are then applied
        // only when a switch asked for them, so plain text keeps whatever the parse produced.
        PageRange pageRange = PageRange.Empty.Update(match.Groups["PageRange"].Value);
        if ((numberingType != NumberingType.None)) pageRange = pageRange.Update(numberingType);
        if ((numeral != NumeralSystem.Arabic)) pageRange = pageRange.Update(numeral);

        entry.PageRange = pageRange;

        // When any page-kind switch appeared, the flag is set to false so that the explicit kind
        // is used instead of the parent document's.
        if (useNumberingTypeOfParentDocument)
          entry.UseNumberingTypeOfParentDocument = false;

        entry.Suffix = match.Groups["Suffix"].Value;
        if (!string.IsNullOrEmpty(entry.Suffix))
          entry.UseStandardSuffix = false;

        // Run last, once every field that matching might read has been set.
        entry.FindReferenceMatches(references);
      }
    }

    /// <summary>
    /// Removes any PlaceholderEntry that has previously been assigned with the AssignEntry() method.
    /// </summary>
    public void RemoveAssignedEntry()
    {
      // Valid only when the sole entry came from AssignEntry; parsed entries cannot be removed
      // this way.
      if (EntriesSorted.Count != 1 || !EntriesSorted[0].IsManuallyAssigned)
      {
        throw new InvalidOperationException("This method is only valid if a PlaceholderEntry has previously been assigned with the method AssignEntry().");
      }
      EntriesSorted.RemoveAt(0);
    }

    internal override void SortEntries(CitationStyle citationStyle)
    {
      // Zero or one entry is already in order, so no sort is needed.
      if (EntriesSorted.Count < 2)
        return;
      EntriesSorted.Sort(citationStyle);
    }

    internal override void SortEntries(Comparer<PlaceholderEntry> comparer)
    {
      // Same shortcut as above, with the caller's comparer.
      if (EntriesSorted.Count < 2)
        return;
      EntriesSorted.Sort(comparer);
    }

    #endregion
  }
}
