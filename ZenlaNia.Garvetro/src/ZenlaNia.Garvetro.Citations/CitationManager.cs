using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Collects the cited references of a publication into its bibliography.
    /// </summary>
    public class CitationManager
    {
        readonly BibliographyCitationCollection _bibliographyCitations = new BibliographyCitationCollection();
        readonly List<PlaceholderCitation> _inTextCitations = new List<PlaceholderCitation>();
        readonly List<PlaceholderCitation> _footnoteCitations = new List<PlaceholderCitation>();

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

        public List<PlaceholderCitation> InTextCitations
        {
            get { return _inTextCitations; }
        }

        public List<PlaceholderCitation> FootnoteCitations
        {
            get { return _footnoteCitations; }
        }

        /// <summary>
        /// The bibliography entries of references that are cited both with and without /nobib.
        /// </summary>
        public List<BibliographyCitation> GetConflictingNoBibParameters()
        {
            return _bibliographyCitations.Items.FindAll(item => item.NoBib == null);
        }

        /// <summary>
        /// The reference as it stands in the bibliography, as a document for a preview; the final full stop is left out
        /// when includeFinalCharacter is false.
        /// </summary>
        public static Aspose.Words.Document ComposeSimplePreviewDocument(Reference reference, bool includeFinalCharacter)
        {
            var document = new Aspose.Words.Document();
            new Aspose.Words.DocumentBuilder(document).Write(Citation.GetBibliographyTextUnits(reference, includeFinalCharacter).ToString());
            return document;
        }

        static string SortKey(Reference reference)
        {
            return Citation.GetPersons(reference, " ") + "\t" + Citation.GetYear(reference) + "\t" + Citation.GetTitle(reference);
        }

        /// <summary>
        /// Builds the bibliography from the entries in document order. A numbered bibliography
        /// keeps the order of first citation, any other is sorted by author, year and title.
        /// </summary>
        internal void Refresh(IEnumerable<PlaceholderEntry> entries)
        {
            var items = _bibliographyCitations.Items;
            items.Clear();
            _inTextCitations.Clear();
            _footnoteCitations.Clear();

            foreach (var entry in entries)
            {
                if (entry.Reference == null) continue;
                if (!entry.BibOnly)
                {
                    var isFootnote = entry.Placeholder != null && entry.Placeholder.StoryRangeType == StoryRangeType.Footnote;
                    (isFootnote ? _footnoteCitations : _inTextCitations).Add(entry.GetCitation());
                }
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
                    // Cited with and without /nobib: a conflict, left open (null) for the user.
                    if (citation.NoBib.HasValue && citation.NoBib.Value != entry.NoBib) citation.NoBib = null;
                }
            }

            if (CitationStyle.BibliographyRuleSet.ListFormat != CitationStyleListFormat.OrderedList)
            {
                items.Sort((x, y) => string.Compare(SortKey(x.Reference), SortKey(y.Reference), StringComparison.CurrentCultureIgnoreCase));
            }
        }
    }
}
