using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The bibliography entry of one cited reference.
    /// </summary>
    public class BibliographyCitation : Citation
    {
        readonly List<Reference> _mergedReferences = new List<Reference>();

        /// <param name="mergeReferences">Whether references cited together may be merged into this
        /// entry as sub-entries; false for the sub-entries themselves. No rule of the style merges
        /// references, so MergedReferences stays empty.</param>
        public BibliographyCitation(CitationManager citationManager, Reference reference, bool mergeReferences)
            : base(reference)
        {
            CitationManager = citationManager;
        }

        public CitationManager CitationManager { get; private set; }

        /// <summary>
        /// True when every entry that cites the reference says /nobib (no bibliography entry), false
        /// when none does, null when they disagree, until the user settles it.
        /// </summary>
        public bool? NoBib { get; set; }

        public bool HasMergedReferences
        {
            get { return _mergedReferences.Count > 0; }
        }

        public List<Reference> MergedReferences
        {
            get { return _mergedReferences; }
        }

        public TextUnitCollection GetTextUnits()
        {
            return GetTextUnits(true);
        }

        public TextUnitCollection GetTextUnits(bool includeFinalCharacter)
        {
            return GetBibliographyTextUnits(Reference, includeFinalCharacter);
        }
    }
}
