using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell.Controls
{
	/// <summary>The base of the Shell's own user controls (the DB-server project tile, the preview pane, the address bar).</summary>
	public class GarvetroUserControl : UserControl
	{
	}
}
