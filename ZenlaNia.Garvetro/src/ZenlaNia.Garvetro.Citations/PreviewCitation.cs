namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A reference formatted for a preview, as it stands in the bibliography.
    /// </summary>
    public class PreviewCitation : Citation
    {
        public PreviewCitation(Reference reference) : base(reference) { }

        public TextUnitCollection GetTextUnits()
        {
            return GetBibliographyTextUnits(Reference, true);
        }
    }
}
