/*
 * Carries the input for formatting a publication: a style id, a project id, the placeholders and a
 * flag to suppress the bibliography.
 */
using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    public class CloudFormatPublicationRequest
    {
        public string CitationStyleId { get; set; }
        public Guid ProjectId { get; set; }
        public IEnumerable<CloudPlaceholder> Placeholders { get; set; }
        public bool SuppressBibliography { get; set; }
    }
}
