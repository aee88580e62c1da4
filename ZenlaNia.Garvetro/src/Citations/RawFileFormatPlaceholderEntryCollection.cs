/*
 * Keeps the entries of one placeholder in a list that outside code can only read, and reorders
 * them for a citation style. The first sort that reorders takes a snapshot of the order of
 * appearance, and after that Insert and RemoveAt change both the list and the snapshot.
 * Sort(CitationStyle) ranks the distinct references the entries cite and orders the entries by
 * that rank, putting entries without a reference last. It restores the order of appearance from
 * the snapshot when the style asks for it. Sort with a comparer orders by that comparer, but it
 * also takes the snapshot first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Citations
{
    public class RawFileFormatPlaceholderEntryCollection : ReadOnlyCollection<RawFileFormatPlaceholderEntry>
    {
       
        /// <summary>
        /// Stays null until a sort actually reorders. It is filled once and then kept in step with
        /// the list. Later sorts rank from it, and order of appearance is restored from it. Only
        /// the sort methods create it; Add, Insert and RemoveAt add and remove entries in it.
        /// </summary>
        List<RawFileFormatPlaceholderEntry> _itemsInOriginalSortOrder;
        /// <summary>
        /// The placeholder that owns these entries. Its story range type picks which rule set of
        /// the style applies, and the bibliography index lookup is reached through it.
        /// </summary>
        RawFileFormatPlaceholder _placeholder;
        
        /// <summary>
        /// Starts with an empty backing list, which the base class exposes as Items; the internal
        /// methods below change that list in place.
        /// </summary>
        internal RawFileFormatPlaceholderEntryCollection(RawFileFormatPlaceholder placeholder)
            : base(new List<RawFileFormatPlaceholderEntry>())
        {
            _placeholder = placeholder;
        }
        
        public RawFileFormatPlaceholder Placeholder
        {
			get { return _placeholder ; }
		}

        /// <summary>
        /// Adding is an Insert at Count, so when a snapshot exists the entry also goes to the end
        /// of it.
        /// </summary>
        internal void Add(RawFileFormatPlaceholderEntry entry)
        {
            Insert(Count, entry);
        }
        
        internal void Insert(int index, RawFileFormatPlaceholderEntry entry)
        {
            // The new entry goes into the snapshot just before the entry it displaces in the list.
            // Example: list [C, A, B] and snapshot [A, B, C]; Insert(0, D) finds C at 2 in the
            // snapshot, which gives snapshot [A, B, D, C] and list [D, C, A, B]. If the index is
            // Count, or the displaced entry is not found, the entry is appended to the snapshot.
            if (_itemsInOriginalSortOrder != null)
            {
                int snapshotIndex = index < Count ? _itemsInOriginalSortOrder.IndexOf(Items[index]) : -1;
                if (snapshotIndex < 0) snapshotIndex = _itemsInOriginalSortOrder.Count;
                _itemsInOriginalSortOrder.Insert(snapshotIndex, entry);
            }
            Items.Insert(index, entry);
        }

        internal void RemoveAt(int index)
        {
            // The entry leaves the snapshot first, because Items[index] must still name it at that
            // point; Remove takes out the first equal entry.
            if (_itemsInOriginalSortOrder != null) _itemsInOriginalSortOrder.Remove(Items[index]);
            Items.RemoveAt(index);
        }
        
        internal void Sort(CitationStyle citationStyle)
        {
            // With zero or one entry there is nothing to reorder, and returning here leaves the
            // snapshot uncreated.
            if (Count < 2) return;

            #region Determine sort option
            // Order of appearance is the fallback. It stays when the story range type is neither
            // body text nor footnote, and when the rule set names an option that is not listed
            // below.
            CitationStyleSortOption sortOption = CitationStyleSortOption.OrderOfAppearance;
            CustomMacroCitationComparer customMacroCitationComparer = null;
                
            // Body text reads the in-text rule set and footnotes read the footnote rule set; both
            // branches map the same four options.
            switch (_placeholder.StoryRangeType) 
            {
                case StoryRangeType.BodyText:
                    switch (citationStyle.InTextCitationRuleSet.SortOption) 
                    {
                        case CitationStyleSortOption.AuthorYearTitle:
                            sortOption = CitationStyleSortOption.AuthorYearTitle;
                            break;
                            
                        case CitationStyleSortOption.Custom:
                            sortOption = CitationStyleSortOption.Custom;
                            break;

                        case CitationStyleSortOption.CustomSortMacro:
                            sortOption = CitationStyleSortOption.CustomSortMacro;
                            customMacroCitationComparer = citationStyle.InTextCitationRuleSet.CustomSorting;
                            break;
                            
                        case CitationStyleSortOption.IndexInBibliography:
                            sortOption = CitationStyleSortOption.IndexInBibliography;
                            break;
                    }
                    break;
                    
                    
                case StoryRangeType.Footnote:
                    switch (citationStyle.FootnoteRuleSet.SortOption) 
                    {
                        case CitationStyleSortOption.AuthorYearTitle:
                            sortOption = CitationStyleSortOption.AuthorYearTitle;
                            break;
                            
                        case CitationStyleSortOption.Custom:
                            sortOption = CitationStyleSortOption.Custom;
                            break;

                        case CitationStyleSortOption.CustomSortMacro:
                            sortOption = CitationStyleSortOption.CustomSortMacro;
                            customMacroCitationComparer = citationStyle.FootnoteRuleSet.CustomSorting;
                            break;
                            
                        case CitationStyleSortOption.IndexInBibliography:
                            sortOption = CitationStyleSortOption.IndexInBibliography;
                            break;
                    }
                    break;
            }
            #endregion
            
            if (sortOption == CitationStyleSortOption.OrderOfAppearance)
            {
                // With no snapshot, nothing has been reordered yet, so the list is already in
                // order of appearance and is left alone.
                if (_itemsInOriginalSortOrder != null)
                {
                    Items.Clear();
                    ((List<RawFileFormatPlaceholderEntry>)Items).AddRange(_itemsInOriginalSortOrder);
                }
            }
            else
            {
                // The snapshot is taken only before the first reordering. Later sorts therefore
                // rank and break ties from the order of appearance, not from whatever order a
                // previous sort left.
                if (_itemsInOriginalSortOrder == null)
                {
                    _itemsInOriginalSortOrder = new List<RawFileFormatPlaceholderEntry>();
                    _itemsInOriginalSortOrder.AddRange(Items);
                }

                List<Reference> references = new List<Reference>();

                switch (sortOption)
                {
                    case CitationStyleSortOption.IndexInBibliography:

                        // Each cited reference is listed once, in the order its first entry
                        // appears, and the list is then ordered by position in the bibliography.
                        List<Reference> usedReferences = new List<Reference>();

                        //Liste aller verwendeten Referenzen erstellen
                        foreach (RawFileFormatPlaceholderEntry entry in _itemsInOriginalSortOrder)
                        {
                            if (entry.Reference != null && !usedReferences.Contains(entry.Reference))
                            {
                                usedReferences.Add(entry.Reference);
                            }
                        }

                        // Compares bibliography positions. Example: references at positions 3, 1
                        // and 2 are ranked 1, 2, 3, so entries follow bibliography numbering.
                        usedReferences.Sort(delegate(Reference x, Reference y) { return Placeholder.RawFileFormatCitationDocument.RawFileFormatPublication.CitationManager.BibliographyCitations.IndexInBibliographyOf(x).CompareTo(Placeholder.RawFileFormatCitationDocument.RawFileFormatPublication.CitationManager.BibliographyCitations.IndexInBibliographyOf(y)); });
                        references.AddRange(usedReferences);

                        break;

                    case CitationStyleSortOption.AuthorYearTitle:
                    case CitationStyleSortOption.Custom:

                        // Collects each reference once, in order of appearance; Contains stops a
                        // reference cited by several entries from being ranked twice.
                        foreach (var entry in _itemsInOriginalSortOrder)
                        {
                            if (entry.Reference != null && !references.Contains(entry.Reference))
                            {
                                references.Add(entry.Reference);
                            }
                        }

                        switch (sortOption)
                        {
                            case CitationStyleSortOption.AuthorYearTitle:
                                references.Sort(ReferenceComparer.AuthorYearTitle);
                                break;

                            case CitationStyleSortOption.Custom:
                                List<PropertySortDescriptor<Reference>> sortDescriptors = null;

                                switch (_placeholder.StoryRangeType)
                                {
                                    case StoryRangeType.BodyText:
                                        sortDescriptors = citationStyle.InTextCitationRuleSet.SortCustomProperties;
                                        break;
                                    case StoryRangeType.Footnote:
                                        sortDescriptors = citationStyle.FootnoteRuleSet.SortCustomProperties;
                                        break;
                                }
                                // If this story range type has no descriptors, the references keep
                                // their order of appearance.
                                if (sortDescriptors != null)
                                {
                                    references.Sort(delegate(Reference x, Reference y)
                                        {
                                            int comparisonResult = 0;
                                            PropertySortDescriptor<Reference> sortDescriptor;
                                            int sorting;

                                            // Descriptors are tried in turn, and the first
                                            // non-zero result decides; a descending descriptor
                                            // flips the sign. A descriptor whose property
                                            // descriptor is not a ReferencePropertyDescriptor is
                                            // skipped and keeps the previous result. Example: for
                                            // equal years, the ascending year descriptor gives 0,
                                            // then a descending title descriptor turns the
                                            // negative result for "A" versus "B" positive, so "B"
                                            // ranks first.
                                            foreach (var descriptor in sortDescriptors)
                                            {
                                                sortDescriptor = descriptor;

                                                sorting = sortDescriptor.SortDirection == ListSortDirection.Ascending ? 1 : -1;

                                                var descriptor1 = sortDescriptor.PropertyDescriptor as ReferencePropertyDescriptor;
                                                if (descriptor1 == null) continue;
                                                comparisonResult = descriptor1.Compare(x, y) * sorting;

                                                if (comparisonResult != 0) break;
                                            }

                                            return comparisonResult;
                                        });
                                }

                                break;
                        }

                        break;

                    case CitationStyleSortOption.CustomSortMacro:
                        break;
                }

                ((List<RawFileFormatPlaceholderEntry>)Items).Sort(delegate(RawFileFormatPlaceholderEntry x, RawFileFormatPlaceholderEntry y)
                    {
                        // Entries without a reference sort after all others and keep their order
                        // of appearance among themselves; entries with a reference sort by that
                        // reference's rank. Example: e1 cites B, e2 cites nothing, e3 cites A, and
                        // the ranking is [A, B]; the result is e3, e1, e2.
                        if (x.Reference == null)
                        {
                            if (y.Reference == null)
                            {
                                return _itemsInOriginalSortOrder.IndexOf(x).CompareTo(_itemsInOriginalSortOrder.IndexOf(y));
                            }
                             
                            return 1;
                        }

                        if (y.Reference == null) return -1;
                        
                        return references.IndexOf(x.Reference).CompareTo(references.IndexOf(y.Reference));
                    });
            }
        }
        
        /// <summary>
        /// The comparer is cast to IComparer of the entry type. The cast relies on
        /// IComparer&lt;T&gt; being contravariant, which requires the entries to derive from
        /// PlaceholderEntry.
        /// </summary>
        internal void Sort(Comparer<PlaceholderEntry> comparer)
        {
            if (Count < 2) return;
            
            // Takes the snapshot before the first reordering, as the style sort does, so that a
            // later order-of-appearance sort can restore it.
            if (_itemsInOriginalSortOrder == null)
            {
                _itemsInOriginalSortOrder = new List<RawFileFormatPlaceholderEntry>();
                _itemsInOriginalSortOrder.AddRange(Items);
            }
            
            ((List<RawFileFormatPlaceholderEntry>)Items).Sort((IComparer<RawFileFormatPlaceholderEntry>)comparer);
        }
    }
}
