using System.Collections.Generic;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The rules for citations in one place (text or footnotes): how several entries of one
    /// placeholder are ordered.
    /// </summary>
    public abstract class CitationRuleSet
    {
        protected CitationRuleSet()
        {
            SortCustomProperties = new List<PropertySortDescriptor<Reference>>();
        }

        public CitationStyleSortOption SortOption { get; set; }

        /// <summary>
        /// The reference properties to sort by for SortOption Custom.
        /// </summary>
        public List<PropertySortDescriptor<Reference>> SortCustomProperties { get; private set; }

        /// <summary>
        /// The comparer of the style's sort macro for SortOption CustomSortMacro.
        /// </summary>
        public CustomMacroCitationComparer CustomSorting { get; set; }
    }

    public class InTextCitationRuleSet : CitationRuleSet
    {
        /// <summary>
        /// Whether consecutive bibliography index numbers in one citation are grouped into a range (1, 2, 3 as 1–3).
        /// </summary>
        public bool GroupIndexInBibliography { get; set; }

        /// <summary>
        /// How many consecutive numbers at least make a range (2 or more).
        /// </summary>
        public int GroupIndexInBibliographyMinConsecutiveNumbers { get; set; } = 3;

        /// <summary>
        /// What stands between the first and the last number of a range.
        /// </summary>
        public string GroupIndexInBibliographySeparator { get; set; } = "–";

        /// <summary>
        /// Whether references cited only once are merged into one entry where several stand in one citation.
        /// </summary>
        public bool MergeNonrecurringReferencesInMultipleCitations { get; set; }
    }

    public class FootnoteRuleSet : CitationRuleSet
    {
    }
}
