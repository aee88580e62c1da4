using System.Linq;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    /// <summary>
    /// Twip values follow RTF, where 1440 twips make one inch, so a first-line indent of -360 hangs
    /// a quarter inch. FontSize counts half-points, so 24 means 12 point. Deleted, not Unspecific
    /// or Root, is the zero value and so the default. FirstLineIndent is zero and the default.
    /// </summary>
    internal enum RtfControlWord
    {
        /// <summary>
        /// Indent type N is a signed integer indicating the quantity of the indent measured in twips. To create a hanging indent, use a negative value for N.
        /// </summary>
        FirstLineIndent,
        /// <summary>
        /// Indent type N is a signed integer indicating the quantity of the indent measured in twips. To create a hanging indent, use a negative value for N.
        /// </summary>
        LeftIndent,
        /// <summary>
        /// Text direction from left to right. Affects only the interpretation of neutral characters (e.g., punctuation) immediately preceding and following it.
        /// </summary>
        LeftToRight,
        /// <summary>
        /// font-size the size type is measured in half-points
        /// </summary>
        FontSize,
        /// <summary>
        /// Inserts a page break
        /// </summary>
        PageBreak,
        /// <summary>
        /// Resets all paragraph formatting to the default value. This means that there is no internal format at paragraph level.
        /// </summary>
        ResetParagraphFormat,
        /// <summary>
        /// Text direction from right to left. Affects only the interpretation of neutral characters (e.g., punctuation) immediately preceding and following it.
        /// </summary>
        RightToLeft,
        /// <summary>
        /// Indent type N is a signed integer indicating the quantity of the indent measured in twips.
        /// </summary>
        SpacingAfter,
        /// <summary>
        /// Indent type N is a signed integer indicating the quantity of the indent measured in twips.
        /// </summary>
        SpacingBefore
    }
}
