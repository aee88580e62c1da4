using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A run of formatted text that a citation is made of. A null FontName and a FontSize of 0
    /// leave the document's font in force.
    /// </summary>
    public interface ITextUnit
    {
        string Text { get; set; }
        string FontName { get; }
        double FontSize { get; }
        FontStyle FontStyle { get; }
        /// <summary>
        /// A style added to this unit only, on top of the style in force (None for no extra style).
        /// </summary>
        FontStyle TemporaryFontStyle { get; }
    }
}
