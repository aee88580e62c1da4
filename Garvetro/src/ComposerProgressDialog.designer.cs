using ZenlaNia.Controls;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Forms;
using ProgressBar = System.Windows.Forms.ProgressBar; // the marquee bar (Style) of Windows Forms, not ZenlaNia.Controls.ProgressBar

namespace ZenlaNia.Garvetro.Shell
{
	[GeneratedCode("Windows Forms Designer", "2010")]
	public partial class ComposerProgressDialog
	{
		private IContainer components;

		private Timer timer1;
		private ProgressBar progressBar;

		[GeneratedCode("Windows Forms Designer", "2010")]
		private void InitializeComponent()
		{
			this.components = new Container();
			this.timer1 = new Timer(this.components);
			this.progressBar = new ProgressBar();
			base.SuspendLayout();
			this.timer1.Tick += this.timer1_Tick;
			this.progressBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.progressBar.Location = new System.Drawing.Point(20, 14);
			this.progressBar.Margin = new Padding(0, 20, 20, 0);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(335, 21);
			this.progressBar.Style = ProgressBarStyle.Marquee;
			this.progressBar.TabIndex = 0;
			base.ClientSize = new System.Drawing.Size(374, 50);
			base.ControlBox = false;
			base.Controls.Add(this.progressBar);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Name = "ComposerProgressDialog";
			base.Padding = new Padding(20, 20, 20, 10);
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Fortschritt...";
			base.ResumeLayout(false);
		}
	}
}
