using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A fixed text in one font style.
    /// </summary>
    public class LiteralTextUnit : ITextUnit
    {
        /// <summary>
        /// FontName, FontSize and TemporaryFontStyle are not set here. They stay null, 0 and the
        /// default style until assigned.
        /// </summary>
        public LiteralTextUnit(string text, FontStyle fontStyle)
        {
            Text = text;
            FontStyle = fontStyle;
        }

        public string Text { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontStyle TemporaryFontStyle { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
