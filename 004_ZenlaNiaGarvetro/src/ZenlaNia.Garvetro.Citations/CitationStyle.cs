namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// How citations and the bibliography are formatted: one rule set each for citations in the
    /// text, in footnotes and for the bibliography.
    /// </summary>
    public class CitationStyle
    {
        public CitationStyle()
        {
            BibliographyRuleSet = new BibliographyRuleSet();
            InTextCitationRuleSet = new InTextCitationRuleSet();
            FootnoteRuleSet = new FootnoteRuleSet();
        }

        public string Name { get; set; }

        /// <summary>
        /// The style file; its name without extension goes into the names of formatted documents.
        /// </summary>
        public string FileName { get; set; }

        public BibliographyRuleSet BibliographyRuleSet { get; private set; }

        public InTextCitationRuleSet InTextCitationRuleSet { get; private set; }

        public FootnoteRuleSet FootnoteRuleSet { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
