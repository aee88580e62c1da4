using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A text with placeholders in one or more documents, formatted with a citation style.
    /// </summary>
    public abstract partial class Publication
    {
        CitationManager _citationManager;

        public CitationStyle CitationStyle { get; set; }

        public CitationManager CitationManager
        {
            get { return _citationManager ?? (_citationManager = new CitationManager(this)); }
        }

        /// <summary>
        /// Replaces every ready placeholder by its citations, adds the bibliography and saves.
        /// </summary>
        public abstract void Format(BackgroundWorker backgroundWorker = null);

        internal abstract IEnumerable<CitationDocument> GetCitationDocuments();

        /// <summary>
        /// Builds the bibliography from all placeholders of all documents in order, then sorts the
        /// entries of each placeholder by the citation style (which may go by bibliography number).
        /// </summary>
        internal void RefreshCitationManagerInternal(BackgroundWorker backgroundWorker)
        {
            var placeholders = GetCitationDocuments().SelectMany(document => document.GetPlaceholders()).ToList();

            CitationManager.Refresh(placeholders.SelectMany(placeholder => placeholder.GetEntries()));

            for (int i = 0; i < placeholders.Count; i++)
            {
                if (backgroundWorker != null && backgroundWorker.CancellationPending) return;
                placeholders[i].SortEntries(CitationStyle);
                if (backgroundWorker != null && backgroundWorker.WorkerReportsProgress) backgroundWorker.ReportProgress((i + 1) * 100 / placeholders.Count);
            }
        }
    }
}
