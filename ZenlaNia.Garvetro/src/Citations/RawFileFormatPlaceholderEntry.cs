using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
  public class RawFileFormatPlaceholderEntry : PlaceholderEntry
  {
    #region Fields

    /// <summary>
    /// The short title is split on these characters into words that must all occur in a reference's
    /// short title.
    /// </summary>
    private static readonly char[] Splitter = { ' ', '/', ';' ,',','.' };
    private List<Reference> _referenceMatches = new List<Reference>();
    /// <summary>
    /// -1 means no sequence number was given.
    /// </summary>
    private int _sequenceNumber = -1;
    private string _shortTitle = string.Empty;
    /// <summary>
    /// -1 means no year was given.
    /// </summary>
    private int _year = -1;

    #endregion

    #region Constructors

    internal RawFileFormatPlaceholderEntry(RawFileFormatPlaceholder placeholder, string text)
    {
      RawFileFormatPlaceholder = placeholder;

      OriginalText = StringUtility.Clean(text, false);
      Text = OriginalText;
    }
    #endregion

    #region Properties

    public override int Index
    {
      get
      {
        if (RawFileFormatPlaceholder == null) return -1;
        return RawFileFormatPlaceholder.EntriesSorted.IndexOf(this);
      }
    }

    public string OriginalText { get; private set; }

    public override Placeholder Placeholder
    {
      get { return RawFileFormatPlaceholder; }
    }

    /// <summary>
    ///   Returns a strongly typed list of reference candidates.
    /// </summary>
    public ReadOnlyCollection<Reference> ReferenceMatches
    {
      get { return _referenceMatches.AsReadOnly(); }
    }

    /// <summary>
    ///   Gets the sequence number of this placeholder.
    /// </summary>
    public int SequenceNumber
    {
      get { return _sequenceNumber; }
      internal set { _sequenceNumber = value; }
    }

    /// <summary>
    ///   Gets the short title of this placeholder.
    /// </summary>
    public string ShortTitle
    {
      get { return _shortTitle; }
      internal set
      {
        value = StringUtility.Clean(value, IllegalCharacters.FileName);
        if (value != _shortTitle) _shortTitle = value;
      }
    }

    /// <summary>
    ///   Gets the text of this placeholder.
    /// </summary>
    public string Text { get; private set; }

    public RawFileFormatPlaceholder RawFileFormatPlaceholder { get; private set; }

    public int Year
    {
      get { return _year; }
      internal set { _year = value; }
    }

    #endregion

    #region Build

    /// <summary>
    /// Without a reference, the text reverts to the original placeholder text. Otherwise it is
    /// regenerated from the reference using this entry's options.
    /// </summary>
    public void BuildText()
    {
      if (Reference == null)
      {
        Text = OriginalText;
      }
      else
      {
        var parameters = new PlaceholderParameters();
        parameters.PageRange = PageRange;
        parameters.RuleSetOverride = RuleSetOverride;

        parameters.PersonOnly = PersonOnly;
        parameters.YearOnly = YearOnly;
        parameters.NoPar = NoPar;
        parameters.NoBib = NoBib;
        parameters.BibOnly = BibOnly;

        parameters.Prefix = Prefix;
        parameters.QuotationType = QuotationType;
        parameters.Suffix = Suffix;

        Text = Reference.GetPlaceholder(parameters);
      }
    }

    internal void FindReferenceMatches(IEnumerable<Reference> references)
    {
      var matches = new List<Reference>();
      // A sequence number is used only when one is set and the publication does not ignore them;
      // otherwise matching goes by year and title.
      if (RawFileFormatPlaceholder.RawFileFormatCitationDocument.RawFileFormatPublication.IgnoreSequenceNumbers || SequenceNumber == -1)
      {
        // With neither a title nor a year, nothing matches.
        if (string.IsNullOrEmpty(ShortTitle))
        {
          // Find references for which the placeholder has no trailing title. (Just a year).
          if (Year != -1)
          {
            foreach (var item in references)
            {
              if (item.YearResolved.Contains(Year.ToString())) matches.Add(item);
            }
          }
        }
        else
        {
          // Find references by year and the smallest distinct parts of the title.
          var titleBits = ShortTitle.Split(Splitter, StringSplitOptions.RemoveEmptyEntries);
          foreach (var reference in references)
          {
            // Without a year, the title words alone decide.
            if (Year != -1 && !reference.YearResolved.Contains(Year.ToString())) continue;
            var match = false;
            foreach (var bit in titleBits)
            {
              if (reference.ShortTitle.IndexOf(bit, StringComparison.InvariantCultureIgnoreCase) != -1)
              {
                match = true;
              }
              else
              {
                match = false;
                break;
              }
            }
            if (match)
            {
              matches.Add(reference);
            }
          }
        }
      }
      else
      {
        // Find a reference by sequence number.
        var match = references.FirstOrDefault(item => item.SequenceNumber == SequenceNumber);
        if (match != null)
        {
          matches.Add(match);
        }
      }


      // Assignment depends on how many references matched on the previous call. With none or
      // several earlier, an unassigned entry takes a sole new match and an existing assignment is
      // kept.
      switch (ReferenceMatches.Count)
      {
        case 0: // No earlier matches: if exactly one reference matches now, it is assigned.
          if (Reference == null && matches.Count == 1)
          {
            Reference = matches[0];
          }
          break;
        case 1:
          // Only when the single earlier match was the assigned reference: it is replaced by the
          // sole new match, or cleared when the new result is not exactly one.
          if (Reference == ReferenceMatches[0])
          {
            // The reference may have changed, so this citation may no longer point to it.
            if (matches.Count == 1)
            {
              // Silly as we are, we can immediately repair this.
              Reference = matches[0];
            }
            else
            {
              // The human will have to decide what to do, if he wants to...
              Reference = null;
            }
          }
          break;
        default:
          // We just go on making matches. We don't really care if there are several refs in the results that are not assigned to the placeholder.
          if (Reference == null && matches.Count == 1)
          {
            Reference = matches[0];
          }
          break;
      }

      // Kept for comparison on the next call.
      _referenceMatches = matches;
    }

    #endregion
  }
}
