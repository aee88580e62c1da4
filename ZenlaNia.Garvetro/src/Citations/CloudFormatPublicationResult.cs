/*
 * Carries the formatting output: the bibliography citation, the placeholder citations and a
 * duration value.
 */
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    public class CloudFormatPublicationResult
    {
        #region Properties
        public CloudBibliographyCitation BibliographyCitation { get; set; }
        public IEnumerable<CloudPlaceholderCitation> PlaceholderCitations { get; set; }

        public double Duration { get; set; }
        #endregion
    }
}
