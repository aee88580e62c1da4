using System.Windows.Forms;

namespace ZenlaNia.Controls.WordProcessor
{
	/// <summary>The word processor that a <see cref="ZenlaNia.Garvetro.Shell.IWordProcessorParent"/> hosts.</summary>
	public class WordProcessorControl : UserControl
	{
	}
}
