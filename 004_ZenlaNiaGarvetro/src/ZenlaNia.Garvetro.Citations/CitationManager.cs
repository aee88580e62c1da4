using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Collects the cited references of a publication into its bibliography.
    /// </summary>
    public class CitationManager
    {
        readonly BibliographyCitationCollection _bibliographyCitations = new BibliographyCitationCollection();

        internal CitationManager(Publication publication)
        {
            Publication = publication;
        }

        public Publication Publication { get; private set; }

        public CitationStyle CitationStyle
        {
            get { return Publication.CitationStyle; }
        }

        public BibliographyCitationCollection BibliographyCitations
        {
            get { return _bibliographyCitations; }
        }

        /// <summary>
        /// Builds the bibliography from the entries in document order. A numbered bibliography
        /// keeps the order of first citation, any other is sorted by author, year and title.
        /// </summary>
        internal void Refresh(IEnumerable<PlaceholderEntry> entries)
        {
            var items = _bibliographyCitations.Items;
            items.Clear();

            foreach (var entry in entries)
            {
                if (entry.Reference == null) continue;
                var index = _bibliographyCitations.IndexOf(entry.Reference);
                BibliographyCitation citation;
                if (index == -1)
                {
                    citation = new BibliographyCitation(this, entry.Reference, true);
                    citation.NoBib = entry.NoBib;
                    items.Add(citation);
                }
                else
                {
                    citation = items[index];
                    citation.NoBib = citation.NoBib.GetValueOrDefault(false) && entry.NoBib;
                }
            }

            if (CitationStyle.BibliographyRuleSet.ListFormat != CitationStyleListFormat.OrderedList)
            {
                items.Sort((x, y) => ReferenceComparer.AuthorYearTitle.Compare(x.Reference, y.Reference));
            }
        }
    }
}
