namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// One citation of a placeholder: the reference and the options typed with it (prefix, pages,
    /// switches such as /nopar or /yearonly, suffix).
    /// </summary>
    public abstract class PlaceholderEntry
    {
        protected PlaceholderEntry()
        {
            PageRange = PageRange.Empty;
            UseStandardPrefix = true;
            UseStandardSuffix = true;
            UseNumberingTypeOfParentDocument = true;
        }

        /// <summary>
        /// The position of the entry in its placeholder's sorted entries.
        /// </summary>
        public abstract int Index { get; }

        public abstract Placeholder Placeholder { get; }

        public virtual Reference Reference { get; set; }

        /// <summary>Only in the bibliography, no citation in the text (/bibonly).</summary>
        public bool BibOnly { get; set; }
        /// <summary>Citation without bibliography entry (/nobib).</summary>
        public bool NoBib { get; set; }
        /// <summary>In-text citation without parentheses (/nopar).</summary>
        public bool NoPar { get; set; }
        public bool PersonOnly { get; set; }
        public bool YearOnly { get; set; }
        public bool Option1 { get; set; }
        public bool Option2 { get; set; }
        public bool Option3 { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public bool UseStandardPrefix { get; set; }
        public bool UseStandardSuffix { get; set; }
        public PageRange PageRange { get; set; }
        public QuotationType QuotationType { get; set; }
        public RuleSetOverride RuleSetOverride { get; set; }
        public bool UseNumberingTypeOfParentDocument { get; set; }
        public bool IsManuallyAssigned { get; internal set; }

        /// <summary>
        /// The formatted citation of this entry; null without a reference.
        /// </summary>
        public PlaceholderCitation GetCitation()
        {
            return Reference == null ? null : new PlaceholderCitation(this);
        }
    }
}
