namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The part of a document that a placeholder stands in.
    /// </summary>
    public enum StoryRangeType
    {
        BodyText,
        Footnote
    }
}
