namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// How several entries of one placeholder, or the bibliography, are ordered.
    /// </summary>
    public enum CitationStyleSortOption
    {
        OrderOfAppearance,
        AuthorYearTitle,
        Custom,
        CustomSortMacro,
        IndexInBibliography
    }
}
