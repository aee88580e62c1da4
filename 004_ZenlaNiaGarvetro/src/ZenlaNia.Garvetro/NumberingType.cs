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
        Par = Paragraph
    }
}
