using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A document of a publication, holding placeholders.
    /// </summary>
    public abstract class CitationDocument
    {
        public abstract DocumentFileFormat FileFormat { get; }

        public abstract Publication Publication { get; }

        /// <summary>
        /// The placeholders in document order: body text first, then footnotes placed by their
        /// position in the body text.
        /// </summary>
        internal abstract IEnumerable<Placeholder> GetPlaceholders();
    }
}
