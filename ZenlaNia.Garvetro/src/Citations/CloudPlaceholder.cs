/*
 * Represents one citation placeholder in a cloud publication and turns its entries into formatted
 * text. Entries holds the entries as supplied; EntriesSorted is a lazily created copy that
 * SortEntries reorders according to the citation style. GetEntries, PrepareEmit and each entry's
 * Index all read that sorted copy, so SortEntries must run first for styled ordering; otherwise
 * they see the order of Entries. PrepareEmit skips bibliography-only entries and entries without a
 * citation, and copies the text units of the rest into a CloudPlaceholderCitation. The public
 * casing flags are only reported back through the NeedsCharacterCasing overrides.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Citations
{
    public class CloudPlaceholder : Placeholder
    {
        #region Fields

        CloudPublication _publication;
        /// <summary>
        /// Filled lazily from Entries the first time EntriesSorted is read;
        /// SortEntries(CitationStyle) clears and reorders the list it wraps.
        /// </summary>
        CloudPlaceholderEntryReadOnlyCollection _entriesSorted;

        #endregion

        #region Constructors

        public CloudPlaceholder()
        {
        }

        #endregion
        #region Properties
        public string Id { get; set; }
        public int IndexForSorting { get; set; }
        public bool NeedsCharacterCasingFor_FootnoteCitation_Always { get; set; }
        public bool NeedsCharacterCasingFor_FootnoteCitation_StartOnly { get; set; }
        public bool NeedsCharacterCasingFor_InTextCitation { get; set; }
        public int PageNumber { get; set; }
        public int SectionNumber { get; set; }
        public StoryRangeType StoryType { get; set; }
        public List<CloudPlaceholderEntry> Entries { get; set; }
        internal CloudPublication CloudPublication { get => _publication; set => _publication = value; }
        public CloudPlaceholderEntryReadOnlyCollection EntriesSorted
        {
            get
            {
                // ToList copies Entries, so later changes to Entries are not seen here until
                // SortEntries(CitationStyle) reloads the copy; Entries must not be null on first
                // read.
                if( this._entriesSorted == null )
                    this._entriesSorted = new CloudPlaceholderEntryReadOnlyCollection(Entries.ToList());

                return this._entriesSorted;
            }
        }
        public override int FootnoteIndex { get; set; }

        public override string FootnoteReference { get; set; }
        /// <summary>
        /// Cloud placeholders never report being inside brackets, parentheses or slashes.
        /// </summary>
        public override bool IsInsideBrackets { get { return false; } }
        public override bool IsInsideParentheses { get { return false; } }
        public override bool IsInsideSlashes { get { return false; } }
        /// <summary>
        /// True when every entry has a resolved Reference; an empty entry list counts as ready.
        /// </summary>
        public override bool IsReady { get { return Entries.TrueForAll(item => item.Reference != null); } }
        public override Publication Publication
        {
            get
            {
                return this._publication;
            }
        }
        public override StoryRangeType StoryRangeType { get { return this.StoryType; } }
        #endregion
        #region Methods

        /// <summary>
        /// Follows EntriesSorted, so the order reflects the last SortEntries call.
        /// </summary>
        public override IEnumerable<PlaceholderEntry> GetEntries()
        {
            return EntriesSorted.Cast<PlaceholderEntry>();
        }

        /// <summary>
        /// Always maps to the Always flag, both footnote-start modes map to the StartOnly flag, and
        /// every other mode gives false.
        /// </summary>
        internal override bool NeedsCharacterCasingForFootnoteCitation(AutoFirstLetterCapitalization autoFirstLetterCapitalization)
        {
            switch( autoFirstLetterCapitalization )
            {
                case AutoFirstLetterCapitalization.Always:
                    return NeedsCharacterCasingFor_FootnoteCitation_Always;

                case AutoFirstLetterCapitalization.StartTextInFootnotesForLiteralElements:
                case AutoFirstLetterCapitalization.StartTextInFootnotesForAllElements:
                    return NeedsCharacterCasingFor_FootnoteCitation_StartOnly;
            }
            return false;
        }

        internal override bool NeedsCharacterCasingForInTextCitation()
        {
            return NeedsCharacterCasingFor_InTextCitation;
        }

        /// <summary>
        /// Entries are emitted in sorted order, and only font name, size, style and text carry over
        /// into each new CloudTextUnit. An entry marked BibOnly or without a citation adds nothing.
        /// </summary>
        public CloudPlaceholderCitation PrepareEmit()
        {
            var result = new CloudPlaceholderCitation();
            result.Id = this.Id;

            var resultTextUnits = new List<CloudTextUnit>();

            foreach( var cloudPlaceholderEntry in this.EntriesSorted )
            {
                if( cloudPlaceholderEntry.BibOnly )
                    continue;

                var citation = cloudPlaceholderEntry.GetCitation();
                if( citation == null )
                    continue;

                resultTextUnits.AddRange(
                   citation.GetTextUnits()
                   .Select(textUnit => new CloudTextUnit
                   {
                       FontName = textUnit.FontName,
                       FontSize = textUnit.FontSize,
                       FontStyle = textUnit.FontStyle,
                       Text = textUnit.Text
                   })
               );
            }
            result.TextUnits = resultTextUnits.ToArray();

            return result;
        }

		internal override void SortEntries(CitationStyle citationStyle)
		{
			// The sorted list is first reset to the order of Entries, so even with fewer than two
			// entries the view matches Entries afterwards.
			var cloudEntries = this.EntriesSorted.ItemsInternal;

			cloudEntries.Clear();
			cloudEntries.AddRange(this.Entries);

			if( this.Entries.Count < 2 )
				return;

			// Only body text and footnotes consult a rule set; other story types and unlisted sort
			// options keep the order of appearance.
			CitationStyleSortOption sortOption = CitationStyleSortOption.OrderOfAppearance;
			switch( this.StoryRangeType )
			{
				case StoryRangeType.BodyText:
					switch( citationStyle.InTextCitationRuleSet.SortOption )
					{
						case CitationStyleSortOption.AuthorYearTitle:
							sortOption = CitationStyleSortOption.AuthorYearTitle;
							break;

						case CitationStyleSortOption.Custom:
							sortOption = CitationStyleSortOption.Custom;
							break;

						case CitationStyleSortOption.IndexInBibliography:
							sortOption = CitationStyleSortOption.IndexInBibliography;
							break;
					}
					break;

				case StoryRangeType.Footnote:
					switch(citationStyle.FootnoteRuleSet.SortOption )
					{
						case CitationStyleSortOption.AuthorYearTitle:
							sortOption = CitationStyleSortOption.AuthorYearTitle;
							break;

						case CitationStyleSortOption.Custom:
							sortOption = CitationStyleSortOption.Custom;
							break;

						case CitationStyleSortOption.IndexInBibliography:
							sortOption = CitationStyleSortOption.IndexInBibliography;
							break;
					}
					break;
			}

			if( sortOption == CitationStyleSortOption.OrderOfAppearance )
				return;

			// references becomes a ranking of distinct, non-null references, and each entry is
			// later placed by its reference's position in it.
			var references = new List<Reference>();

			switch( sortOption )
			{
				case CitationStyleSortOption.IndexInBibliography:

					var bibReferences = new List<Reference>();
					foreach( var entry in cloudEntries )
					{
						var reference = entry as CloudPlaceholderEntry;
						if( reference.Reference != null && !bibReferences.Contains( reference.Reference ) )
						{
							bibReferences.Add( reference.Reference );
						}
					}
					
					// Example: if the entries cite B and then A, and A stands before B in
					// BibliographyCitations, the ranking becomes A, B.
					bibReferences.Sort((x, y) => ((CloudPublication) this.Publication).CitationManager.BibliographyCitations.IndexOf(x).CompareTo(((CloudPublication)this.Publication).CitationManager.BibliographyCitations.IndexOf(y)));
					references.AddRange(bibReferences);

					break;

				case CitationStyleSortOption.AuthorYearTitle:
				case CitationStyleSortOption.Custom:
					var sortDescriptors = new List<PropertySortDescriptor<Reference>>();
					// Distinct references are collected in first-appearance order, which also
					// remains the result when no custom descriptors are set.
					foreach( var entry in cloudEntries )
					{
						var reference = entry as CloudPlaceholderEntry;
						if( reference.Reference != null && !references.Contains(reference.Reference) )
						{
							references.Add( reference.Reference );
						}
					}
					switch(sortOption)
					{
						case CitationStyleSortOption.AuthorYearTitle:
							references.Sort(ReferenceComparer.AuthorYearTitle);
							break;
							
						case CitationStyleSortOption.Custom:
							switch( this.StoryRangeType )
							{
								case StoryRangeType.BodyText:
									sortDescriptors = citationStyle.InTextCitationRuleSet.SortCustomProperties;
									break;

								case StoryRangeType.Footnote:
									sortDescriptors = citationStyle.FootnoteRuleSet.SortCustomProperties;
									break;
							}

							if( sortDescriptors != null )
							{
								// Descriptors are tried in order and the first non-zero comparison
								// decides; descriptors that are not a ReferencePropertyDescriptor
								// are skipped. Example: if descriptor.Compare gives 1 and the
								// direction is descending, the result is -1, so x sorts first.
								references.Sort(new Comparison<Reference>((x, y) =>
								{					
									var comparisonResult = 0;
									foreach( var sortDescriptor in sortDescriptors )
									{
										var sortDirection = (sortDescriptor.SortDirection == ListSortDirection.Ascending) ? 1 : -1;

										if( !( sortDescriptor.PropertyDescriptor is ReferencePropertyDescriptor descriptor ) )
											continue;

										comparisonResult = descriptor.Compare(x, y) * sortDirection;
										if( comparisonResult != 0 )
										{
											break;
										}
									}

									return comparisonResult;
								}));
							}
							break;
					}
					break;
			}

			// Entries with a reference come first, ordered by the ranking; entries without one go
			// last, in their Entries order. Entries citing the same reference compare equal, and
			// List.Sort does not keep the order of equal items.
			cloudEntries.Sort(new Comparison<CloudPlaceholderEntry>((x, y) =>
			{
				if( x.Reference == null )
				{
					if( y.Reference == null )
					{
						return this.Entries.IndexOf( x ).CompareTo( this.Entries.IndexOf( y ) );
					}
					else
					{
						return 1;
					}
				}
				else if( y.Reference == null )
				{
					return -1;
				}

				return references.IndexOf( x.Reference ).CompareTo( references.IndexOf( y.Reference ) );
			}));
		}

		/// <summary>
		/// Unlike the style-based overload, this sorts the current sorted list in place without
		/// resetting it from Entries first.
		/// </summary>
		internal override void SortEntries(Comparer<PlaceholderEntry> comparer)
		{
			if( EntriesSorted.Count < 2 )
				return;

			EntriesSorted.ItemsInternal.Sort(comparer);
        }
        #endregion
    }
}
