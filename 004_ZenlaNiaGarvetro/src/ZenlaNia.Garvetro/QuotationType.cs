namespace ZenlaNia.Garvetro
{
    /// <summary>
    /// The kind of a knowledge item; a placeholder's #nD/I/S/C picks one of the first four.
    /// </summary>
    public enum QuotationType
    {
        None,
        DirectQuotation,
        IndirectQuotation,
        Summary,
        Comment,
        Idea,
        ParaPhrase,
        Highlight,
        AnnotatedPage
    }
}
