namespace ZenlaNia.Garvetro.Citations.Rtf
{
    /// <summary>
    /// Deleted, not Unspecific or Root, is the zero value and so the default.
    /// </summary>
    internal enum GroupType
    {
        /// <summary>
        /// A group that contains deleted text.
        /// </summary>
        Deleted,
        /// <summary>
        /// A group that does not occur very often in the wild. Used with Java Applets. 
        /// </summary>
        F,
        Field,
        Fonttbl,
        Footnote,
        Root,
        Shape,
        Unspecific,
        Ud,
        Upr,
    }
}
