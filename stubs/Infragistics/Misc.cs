// Stand-in for Infragistics.Win.Misc (the commercial suite's miscellaneous controls), written from the
// calls that part 001 makes: only the description of a desktop alert window.
using System.Drawing;

namespace Infragistics.Win.Misc
{
    /// <summary>What a desktop alert shows: a caption, a text and an image.</summary>
    public class UltraDesktopAlertShowWindowInfo
    {
        public string Caption { get; set; }
        public string Text { get; set; }
        public Image Image { get; set; }
    }
}
