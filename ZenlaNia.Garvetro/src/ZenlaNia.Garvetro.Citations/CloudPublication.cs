using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Publication over the placeholders of a cloud formatting request: one document whose
    /// placeholders arrive as CloudPlaceholder DTOs. Format does not change a document; it puts the
    /// citation of each ready placeholder and the bibliography, as CloudTextUnits, into Result.
    /// </summary>
    public class CloudPublication : Publication
    {
        readonly CloudCitationDocument _citationDocument;

        /// <summary>
        /// Takes the request's placeholders in the order of IndexForSorting, links them and their
        /// entries back, assigns each entry the project's reference with its ReferenceId, and
        /// formats with the engine's citation style named by CitationStyleId.
        /// </summary>
        public CloudPublication(GarvetroEngine engine, Project project, CloudFormatPublicationRequest request)
            : base(engine)
        {
            CitationStyle = engine.CitationStyleManager.Get(new Guid(request.CitationStyleId));
            SuppressBibliography = request.SuppressBibliography;
            Placeholders = request.Placeholders.OrderBy(placeholder => placeholder.IndexForSorting).ToList();

            foreach (var placeholder in Placeholders)
            {
                placeholder.CloudPublication = this;
                foreach (var entry in placeholder.Entries)
                {
                    entry.CloudPlaceholder = placeholder;
                    entry.AssignReference(project);
                }
            }

            _citationDocument = new CloudCitationDocument(this);
        }

        public List<CloudPlaceholder> Placeholders { get; private set; }

        public CloudFormatPublicationResult Result { get; private set; }

        public bool SuppressBibliography { get; private set; }

        /// <summary>
        /// Builds the bibliography and sorts the entries, then emits the ready placeholders and,
        /// unless the request or the style suppresses it, the bibliography.
        /// </summary>
        public override void Format(BackgroundWorker backgroundWorker = null)
        {
            var stopwatch = Stopwatch.StartNew();

            RefreshCitationManagerInternal(backgroundWorker);

            var result = new CloudFormatPublicationResult();
            result.PlaceholderCitations = Placeholders.Where(placeholder => placeholder.IsReady).Select(placeholder => placeholder.PrepareEmit()).ToList();
            if (!SuppressBibliography && !CitationStyle.BibliographyRuleSet.SuppressBibliography && CitationManager.BibliographyCitations.Any())
            {
                result.BibliographyCitation = new CloudBibliography(this).PrepareEmit();
            }
            result.Duration = stopwatch.Elapsed.TotalMilliseconds;

            Result = result;
        }

        internal override IEnumerable<CitationDocument> GetCitationDocuments()
        {
            yield return _citationDocument;
        }
    }
}
