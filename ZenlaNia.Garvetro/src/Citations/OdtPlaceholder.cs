/*
 * Writes a placeholder's citations into its range as OpenDocument text. Emit gets a builder from
 * GetOdtBuilder, which appends the text units of each entry's citation. If the YearOnly or
 * PersonOnly flags leave a citation with no text, it is retried with those flags briefly cleared.
 */
using System;
using System.Linq;
using ZenlaNia.Garvetro.Citations.OpenDocument;

namespace ZenlaNia.Garvetro.Citations
{
  public class OdtPlaceholder : RawFileFormatPlaceholder
  {
    #region Constructors

    internal OdtPlaceholder(RawFileFormatCitationDocument document, IDynamicRange range) : base(document, range) { }

    #endregion

    internal override void Emit()
    {
      var odtBuilder = GetOdtBuilder();
      // A null builder leaves the range untouched. An empty entry list gives an empty builder
      // instead, so the range is cleared.
      if (odtBuilder == null) return;

      DynamicRange.Refresh();
      DynamicRange.Text = string.Empty;
      DynamicRange.Emit(odtBuilder);
    }

    internal RawOpenDocumentBuilder GetOdtBuilder()
    {
      if (!IsReady) return null;

      var entries = GetPrintingEntries();

      var builder = new RawOpenDocumentBuilder();

      var citationAdded = false;

      if (entries.Count > 0)
      {
        foreach (PlaceholderEntry entry in entries)
        {
          var citation = entry.GetCitation();
          if (citation == null) continue;

          var textUnits = citation.GetTextUnits();
          if (textUnits == null) continue;

          // A year-only citation with no text gets one more GetTextUnits call with YearOnly
          // cleared, then the flag is set back, so the entry keeps its setting.
          if (!textUnits.Any() && citation.Entry != null && citation.Entry.YearOnly)
          {
            citation.Entry.YearOnly = false;

            textUnits = citation.GetTextUnits();

            citation.Entry.YearOnly = true;

            if (!textUnits.Any()) continue;
          }
          else if (!textUnits.Any() && (citation.Entry != null) && citation.Entry.PersonOnly)
          {
            citation.Entry.PersonOnly = false;

            textUnits = citation.GetTextUnits();

            // If clearing PersonOnly still gives no text, YearOnly is cleared too for a second
            // retry. Both flags are restored before the entry is used or skipped.
            if (!textUnits.Any() && citation.Entry.YearOnly)
            {
              citation.Entry.YearOnly = false;
              textUnits = citation.GetTextUnits();
              citation.Entry.YearOnly = true;
            }

            citation.Entry.PersonOnly = true;

            if (!textUnits.Any()) continue;
          }
          else if (!textUnits.Any()) continue;


          builder.Append(textUnits);

          citationAdded = true;
        }
      }

      // When entries exist but none gave text, null is returned so Emit changes nothing.
      if (entries.Count > 0 && !citationAdded) return null;

      return builder;
    }

    internal RawOpenDocumentBuilder GetOdtBuilderOLD()
    {
      if (!IsReady) return null;

      var entries = GetPrintingEntries();
      // With no entries, the range is refreshed; if a space sits on both sides of it, the
      // following space is removed, and null is returned.
      if (!entries.Any())
      {
        DynamicRange.Refresh();
        IStaticRange storyRange = null;
        IStaticRange storyRange2 = null;

        if (DynamicRange.Start > 0)
          storyRange = DynamicRange.StoryRange.GetRange(DynamicRange.Start - 1, DynamicRange.Start);
        if (DynamicRange.End < DynamicRange.StoryRange.Range.End)
          storyRange2 = DynamicRange.StoryRange.GetRange(DynamicRange.End, DynamicRange.End + 1);

        if (storyRange != null && storyRange2 != null && storyRange.Text == " " && storyRange2.Text == " ")
          storyRange2.Text = string.Empty;

        return null;
      }
      var builder = new RawOpenDocumentBuilder();
      var citationAdded = false;

      foreach (PlaceholderEntry entry in entries)
      {
        var citation = entry.GetCitation();
        if (citation == null) continue;

        var textUnits = citation.GetTextUnits();
        if (!textUnits.Any()) continue;

        builder.Append(textUnits);
        citationAdded = true;
      }
      return citationAdded ? builder : null;
    }
  }
}
