namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// What the numbers of a page range count: pages, columns, paragraphs (§), margin numbers or
    /// something else.
    /// </summary>
    public enum NumberingType
    {
        None,
        Page,
        Column,
        Paragraph,
        Margin,
        Other,
        Col = Column,
        Par = Paragraph,
        /// <summary>The names of the first two values in the old (Access) format.</summary>
        No = None,
        Start = Page,
        /// <summary>The name the preview pane's PDF page mapping uses for pages (counted in Arabic numerals).</summary>
        Arabic = Page
    }
}
