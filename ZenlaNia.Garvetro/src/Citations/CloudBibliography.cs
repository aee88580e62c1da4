/*
 * Builds the bibliography output for a cloud publication. PrepareEmit reads the citation style's
 * bibliography rule set and the publication's citation manager, creates a heading, then walks the
 * bibliography citations in order. For each shown entry it appends the list marker, any
 * sub-indexes and the reference text to one shared placeholder citation. Entries are separated by
 * setting InsertParagraphAfter on the last text unit of the previous entry, so the whole
 * bibliography becomes a single placeholder citation inside the returned
 * CloudBibliographyCitation. The publication given to the constructor must expose CitationStyle
 * and CitationManager before PrepareEmit runs.
 */
using System;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Citations
{
	public class CloudBibliography
	{
		/// <summary>
		/// NonSerialized keeps this back-reference to the owning publication out of serialized
		/// data; PrepareEmit reads all of its style and citation input through it.
		/// </summary>
		[NonSerialized]
		CloudPublication _publication;
	
		/// <summary>The CTOR should only be used by the Publication class</summary>
		internal CloudBibliography( CloudPublication publication )
		{
			this._publication = publication;
		}
		
		/// <summary>
		/// Returns a result whose heading always holds two text units and which holds at most one
		/// placeholder citation.
		/// </summary>
		internal CloudBibliographyCitation PrepareEmit()
		{
			var citationStyle = this._publication.CitationStyle;
			var ruleSet = citationStyle.BibliographyRuleSet;
			var citationManager = this._publication.CitationManager;

			var result = new CloudBibliographyCitation();
    
			/* Create the heading */
			CloudTextUnit heading;
			if( ruleSet.InsertBibliographyHeading )
			{
				heading = new CloudTextUnit();
				heading.Text = ruleSet.BibliographyHeading;
				heading.InsertParagraphAfter = true;
				result.AddHeadingTextUnit( heading );
			}
			else
			{
				// Without a heading, an empty unit takes the heading's place, so the heading array
				// has the same layout either way.
				heading = new CloudTextUnit();
				result.AddHeadingTextUnit( heading );
			}
			
			// A second, empty heading unit is appended in both cases, so BibliographyHeading
			// always ends with two units.
			heading = new CloudTextUnit();
			result.AddHeadingTextUnit( heading );

			/* Get the citations in the bibliography */
			int bibliographyCitationCount = citationManager.BibliographyCitations.Count;

			// All entries share this one placeholder citation, and entryNumber counts only the
			// entries that are shown.
			var biblioCitation = new CloudPlaceholderCitation();
			int entryNumber = 0;
			for( int i = 0; i < bibliographyCitationCount; i++ )
			{
                var bibCitation = citationManager.BibliographyCitations[i];

                // Entries marked NoBib are skipped and not counted, so the printed numbers of
                // later entries do not include the skipped ones.
                if (bibCitation.NoBib == true)
                    continue;
                entryNumber++;

				switch( ruleSet.ListFormat )
				{
					case CitationStyleListFormat.OrderedList:
                        // The number counts shown entries, so the first entry is numbered 1; an empty result
                        // skips the leading text, number and trailing text but keeps the
                        // segregating text.
                        var openingNumber = NumeralSystemConverter.IntToString(entryNumber, ruleSet.MainIndexNumeralSystem, ruleSet.MainIndexMinimumLength, ruleSet.MainIndexFillMinimumLengthWith);
						if( !string.IsNullOrEmpty(openingNumber) )
						{
							CloudTextUnit leadingOrderedListText = new CloudTextUnit();
							leadingOrderedListText.Text = ruleSet.MainIndexLeadingText;
							leadingOrderedListText.FontStyle = ruleSet.MainIndexLeadingTextFontStyle;
							biblioCitation.Add( leadingOrderedListText );

							CloudTextUnit openingNumberTextUnit = new CloudTextUnit();
							openingNumberTextUnit.Text = openingNumber;
							openingNumberTextUnit.FontStyle = ruleSet.MainIndexFontStyle;
							biblioCitation.Add( openingNumberTextUnit );

							if( !string.IsNullOrEmpty(ruleSet.MainIndexTrailingText) )
							{
								CloudTextUnit trailingOrderedListText = new CloudTextUnit();
								trailingOrderedListText.Text = ruleSet.MainIndexTrailingText;
								trailingOrderedListText.FontStyle = ruleSet.MainIndexTrailingTextFontStyle;
								biblioCitation.Add( trailingOrderedListText );
							}
						}

						// Unlike the other ordered-list units, the segregating text gets no font
						// style.
						CloudTextUnit segregatingText2 = new CloudTextUnit();
						segregatingText2.Text = ruleSet.MainIndexSegregatingText;
						biblioCitation.Add( segregatingText2 );

						break;

					case CitationStyleListFormat.UnorderedList:
						// In an unordered list, nothing is emitted for the marker when the leading
						// text is empty, not even the segregating text.
						if( !string.IsNullOrEmpty(ruleSet.UnorderedListLeadingText) )
						{
							CloudTextUnit leadingListText = new CloudTextUnit();
							leadingListText.Text = ruleSet.UnorderedListLeadingText;
							biblioCitation.Add( leadingListText );

							CloudTextUnit segregatingText3 = new CloudTextUnit();
							segregatingText3.Text = ruleSet.UnorderedListSegregatingText;
							biblioCitation.Add( segregatingText3 );
						}
						break;
				}

				// if it is a bibliocitation with multiple referencies
				if( bibCitation.HasMergedReferences )
				{
					// Each merged reference gets its own sub-index and text. Example: for entry 3
					// with two merged references and a repeated main index, the first sub-index is
					// built from 3 and j + 1 = 1, the second from 3 and 2, with any leading,
					// in-between and trailing text around them.
					for( int j = 0; j < bibCitation.MergedReferences.Count; j++ )
					{
						TextUnitCollection mergedReferenceSubIndex = new TextUnitCollection();
						// A sub-index is built only when a sub-index numeral system is set;
						// otherwise mergedReferenceSubIndex stays empty.
						if( ruleSet.SubIndexNumeralSystem != NumeralSystem.None )
						{
							if( !string.IsNullOrEmpty( ruleSet.SubIndexLeadingText ) )
							{
                                var literalTextUnit = new LiteralTextUnit(ruleSet.SubIndexLeadingText, ruleSet.SubIndexLeadingTextFontStyle);
                                mergedReferenceSubIndex.Add(literalTextUnit);
							}

							if( ruleSet.SubIndexHasRepeatedMainIndex )
							{
                                var literalTextUnit = new LiteralTextUnit(ruleSet.FillIndexNumberToMinimumLength(entryNumber), ruleSet.SubIndexRepeatedMainIndexFontStyle);
								mergedReferenceSubIndex.Add( literalTextUnit );

								if( !string.IsNullOrEmpty( ruleSet.SubIndexTextAfterRepeatedMainIndex ) )
								{
                                    literalTextUnit = new LiteralTextUnit(ruleSet.SubIndexTextAfterRepeatedMainIndex, ruleSet.SubIndexTextAfterRepeatedMainIndexFontStyle);
                                    mergedReferenceSubIndex.Add(literalTextUnit);
								}
							}

                            var literalTextUnit2 = new LiteralTextUnit(NumeralSystemConverter.IntToString(j + 1, ruleSet.SubIndexNumeralSystem), ruleSet.SubIndexFontStyle);
							mergedReferenceSubIndex.Add( literalTextUnit2 );

							if( !string.IsNullOrEmpty( ruleSet.SubIndexTrailingText ) )
							{
                                var literalTextUnit3 = new LiteralTextUnit(ruleSet.SubIndexTrailingText, ruleSet.SubIndexTrailingTextFontStyle);
                                mergedReferenceSubIndex.Add(literalTextUnit3);
							}
						}

						// fill multiCitation
						var singleCitation = new BibliographyCitation(citationManager, bibCitation.MergedReferences[j], false);
						
						// add multiseperator if not the last reference
						var mergedReferenceText = new TextUnitCollection();

						// Every reference except the last works this way. A missing or
						// whitespace-only separator uses GetTextUnits(true) and appends the
						// whitespace as it is, if there is any. A separator with visible text uses
						// GetTextUnits(false) and is appended. Example: "; " gives the reference
						// text followed by "; ", while " " gives GetTextUnits(true) followed by "
						// ".
						if( j < bibCitation.MergedReferences.Count - 1 ) 
						{
                            string textContainingMultiSeparator = ruleSet.MultipleEntrySeparator;
							if( string.IsNullOrEmpty( textContainingMultiSeparator ) || string.IsNullOrEmpty( textContainingMultiSeparator.Trim() ) )
							{
								mergedReferenceText = singleCitation.GetTextUnits(true);
								if (!string.IsNullOrEmpty(textContainingMultiSeparator))
									mergedReferenceText.Add(new LiteralTextUnit(ruleSet.MultipleEntrySeparator, ruleSet.MultipleEntrySeparatorFontStyle));
							}
							else
							{
								mergedReferenceText = singleCitation.GetTextUnits(false);
								mergedReferenceText.Add( new LiteralTextUnit( ruleSet.MultipleEntrySeparator, ruleSet.MultipleEntrySeparatorFontStyle ) );
							}
						}
						else
						{
							// The last reference gets the separator only when the style says the
							// separator replaces the final character and a separator exists;
							// otherwise it uses GetTextUnits(true) alone.
							if (ruleSet.MultipleEntrySeparatorReplacesFinalCharacter && !string.IsNullOrEmpty(ruleSet.MultipleEntrySeparator))
							{
								mergedReferenceText = singleCitation.GetTextUnits(false);
								mergedReferenceText.Add(new LiteralTextUnit(ruleSet.MultipleEntrySeparator, ruleSet.MultipleEntrySeparatorFontStyle));
							}
							else
							{
								mergedReferenceText = singleCitation.GetTextUnits(true);
							}
						}
                        // The sub-index is written before the reference text it numbers.
                        biblioCitation.AddTextUnitCollection(mergedReferenceSubIndex);
						biblioCitation.AddTextUnitCollection( mergedReferenceText );
					}
				}
				else
				{
					// Without merged references, the entry's own text units are added unchanged.
					biblioCitation.AddTextUnitCollection( bibCitation.GetTextUnits() );
				}

				// i counts all bibliography citations, NoBib ones included, so this tests the
				// position in the full list.
				if( i < bibliographyCitationCount - 1 ) // if NOT the last entry
				{
					// The paragraph mark goes on the unit added last, which ends the current
					// entry; if nothing has been added yet, an empty unit carries it instead.
					if( biblioCitation.TextUnits.Length > 0 )
					{
						// pilcrow on last entry in citation
						biblioCitation.TextUnits[biblioCitation.TextUnits.Length - 1].InsertParagraphAfter = true;
					}
					else
					{
						CloudTextUnit liebrary = new CloudTextUnit();
						liebrary.InsertParagraphAfter = true;
						biblioCitation.Add( liebrary );
					}
				}
			}

			// When no entry was shown, no placeholder citation is added and PlaceholderCitations
			// stays null.
			if( biblioCitation.TextUnits != null && biblioCitation.TextUnits.Count<CloudTextUnit>() > 0 )
			{
				result.AddPlaceholderCitation( biblioCitation );
			}

			return result;
		}
	}
}
