using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// A text unit that also says whether it runs right to left (Hebrew, Arabic).
    /// </summary>
    public class BidiInfoTextUnit : LiteralTextUnit
    {
        public BidiInfoTextUnit(string text, FontStyle fontStyle, bool bidi)
            : base(text, fontStyle)
        {
            Bidi = bidi;
        }

        public bool Bidi { get; set; }
    }
}
