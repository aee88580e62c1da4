using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations.Word
{
    /// <summary>
    /// The style marks of placeholder text: a unit marked with one of them takes the style in force
    /// instead of starting one of its own (as the RTF builder treats the same two flags).
    /// </summary>
    public static class GarvetroPlaceholder
    {
        public const FontStyle XFontStyle = FontStyle.FormattingUnknown;
        public const FontStyle PlainTextFontStyle = FontStyle.FormattingAmbigous;
    }
}
