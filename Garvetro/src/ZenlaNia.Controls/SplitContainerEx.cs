using System.Windows.Forms;

namespace ZenlaNia.Controls
{
	/// <summary>
	/// The split container of the format publication form (preview above, found references below); it behaves as the
	/// Windows Forms one.
	/// </summary>
	public class SplitContainerEx : SplitContainer
	{
	}
}
