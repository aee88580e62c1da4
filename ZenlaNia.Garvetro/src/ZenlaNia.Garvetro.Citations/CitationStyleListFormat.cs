namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// Numbered or bulleted bibliography entries.
    /// </summary>
    public enum CitationStyleListFormat
    {
        OrderedList,
        UnorderedList
    }
}
