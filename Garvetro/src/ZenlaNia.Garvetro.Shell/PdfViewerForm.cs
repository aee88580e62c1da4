using System.Windows.Forms;
using ZenlaNia.Garvetro.Shell.Controls.Preview;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// A window of its own for a PDF that a link of a knowledge item or task opens (PreviewControl.ShowPdfLinkAsync): it holds
	/// the preview pane made for it, which closes with the window.
	/// </summary>
	public class PdfViewerForm : ProjectShellForm
	{
		public PdfViewerForm(PreviewControl previewControl) : base(Program.ActiveProjectShell)
		{
			PreviewControl = previewControl;
			previewControl.Dock = DockStyle.Fill;
			Controls.Add(previewControl);
			Text = previewControl.ActiveUri?.GetLocalPathSafe() ?? Application.ProductName;
			ClientSize = new System.Drawing.Size(800, 900);
		}

		/// <summary>The pane that shows the PDF.</summary>
		public PreviewControl PreviewControl { get; }
	}
}
