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
    }

    public class FootnoteRuleSet : CitationRuleSet
    {
    }
}
