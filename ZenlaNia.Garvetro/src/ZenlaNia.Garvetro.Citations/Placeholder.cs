using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A place in a document where citations go, with one entry per cited reference.
    /// </summary>
    public abstract class Placeholder
    {
        public abstract int FootnoteIndex { get; set; }
        public abstract string FootnoteReference { get; set; }
        public abstract bool IsInsideBrackets { get; }
        public abstract bool IsInsideParentheses { get; }
        public abstract bool IsInsideSlashes { get; }
        /// <summary>
        /// True when the text right after the placeholder starts with a full stop, comma, semicolon or colon.
        /// </summary>
        internal virtual bool IsFollowedByPunctuation { get { return false; } }
        /// <summary>
        /// True when every entry has a reference, so the placeholder can be formatted.
        /// </summary>
        public abstract bool IsReady { get; }
        public abstract Publication Publication { get; }
        public abstract StoryRangeType StoryRangeType { get; }

        public abstract IEnumerable<PlaceholderEntry> GetEntries();

        /// <summary>
        /// The entries that print a citation here: those with a reference, except /bibonly ones,
        /// which only add their reference to the bibliography.
        /// </summary>
        public PlaceholderEntryCollection GetPrintingEntries()
        {
            return new PlaceholderEntryCollection(GetEntries().Where(entry => entry.Reference != null && !entry.BibOnly));
        }

        internal abstract bool NeedsCharacterCasingForFootnoteCitation(AutoFirstLetterCapitalization autoFirstLetterCapitalization);

        internal abstract bool NeedsCharacterCasingForInTextCitation();

        internal abstract void SortEntries(CitationStyle citationStyle);

        internal abstract void SortEntries(Comparer<PlaceholderEntry> comparer);

        /// <summary>
        /// Replaces the placeholder in its document by its formatted citations.
        /// </summary>
        internal virtual void Emit()
        {
        }
    }
}
