namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The options of a placeholder entry, from which a reference writes its placeholder text
    /// (Reference.GetPlaceholder), e.g. {"see "Miller 2019: 12-14 /nopar}.
    /// </summary>
    public class PlaceholderParameters
    {
        public PageRange PageRange { get; set; }
        public RuleSetOverride RuleSetOverride { get; set; }
        public bool PersonOnly { get; set; }
        public bool YearOnly { get; set; }
        public bool NoPar { get; set; }
        public bool NoBib { get; set; }
        public bool BibOnly { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
        public QuotationType QuotationType { get; set; }
        public bool Option1 { get; set; }
        public bool Option2 { get; set; }
        public bool Option3 { get; set; }
        public bool UseStandardPrefix { get; set; }
        public bool UseStandardSuffix { get; set; }
    }
}
