// Stand-in for Infragistics.Win.UltraWinEditors (the suite's editor controls), written from the calls that part 001
// makes: a check editor and a text editor, on the plain Windows Forms controls.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraCheckEditor : CheckBox { }

    public class UltraTextEditor : TextBox { }
}
