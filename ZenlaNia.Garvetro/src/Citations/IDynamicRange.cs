namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A range is haracterized by a start and end index within the document, a text property and format.
    /// </summary>
    internal interface IDynamicRange : IRange
    {
        /// <summary>
        /// Unlike a static range, this one can report itself invalid; check before use.
        /// </summary>
        bool IsValid { get; }
        void Refresh();
    }
}
