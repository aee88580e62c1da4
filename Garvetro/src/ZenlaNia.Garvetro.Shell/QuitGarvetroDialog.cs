using System.Drawing;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Asked when the last project window closes while a downloaded update waits: quit the program (so the update can be
	/// installed), or close the project and go back to the start window. <see cref="Result"/>: 0 quit, 1 back to the start window.
	/// </summary>
	public class QuitGarvetroDialog : ProjectShellForm
	{
		readonly ZenlaNia.Controls.RadioButton _quitRadioButton;
		readonly ZenlaNia.Controls.RadioButton _startFormRadioButton;

		public QuitGarvetroDialog(ProjectShellForm dialogOwner) : base(dialogOwner)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(400, 150);
			Text = "Close project";
			var label = new System.Windows.Forms.Label { Location = new Point(12, 12), Size = new Size(376, 36), Text = "An update of the program has been downloaded. It is installed when the program quits." };
			_quitRadioButton = new ZenlaNia.Controls.RadioButton { Location = new Point(24, 52), AutoSize = true, Text = "Quit the program", Checked = true };
			_startFormRadioButton = new ZenlaNia.Controls.RadioButton { Location = new Point(24, 76), AutoSize = true, Text = "Close the project and show the start window" };
			var okButton = new ZenlaNia.Controls.Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(208, 114), Size = new Size(88, 26) };
			var cancelButton = new ZenlaNia.Controls.Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(300, 114), Size = new Size(88, 26) };
			Controls.AddRange(new Control[] { label, _quitRadioButton, _startFormRadioButton, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		/// <summary>0: quit the program; 1: show the start window after the last project window.</summary>
		public int Result => _startFormRadioButton.Checked ? 1 : 0;
	}
}
