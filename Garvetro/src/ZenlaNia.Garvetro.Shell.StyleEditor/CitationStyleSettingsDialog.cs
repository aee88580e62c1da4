using System;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.Citations;

namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
	/// <summary>
	/// The citation style's properties, opened from the style editor's property panel: its name. OK writes a changed name
	/// into the style (which then has changes to save); Cancel leaves the style as it was.
	/// </summary>
	public class CitationStyleSettingsDialog : FormBase
	{
		readonly CitationStyle _citationStyle;
		readonly System.Windows.Forms.TextBox _nameTextBox = new System.Windows.Forms.TextBox { Name = "nameTextBox", Location = new Point(90, 12), Width = 260 };

		public CitationStyleSettingsDialog(Form dialogOwner, CitationStyle citationStyle) : base(dialogOwner)
		{
			_citationStyle = citationStyle ?? throw new ArgumentNullException(nameof(citationStyle));
			var okButton = new System.Windows.Forms.Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(194, 48) };
			var cancelButton = new System.Windows.Forms.Button { Name = "cancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 48) };
			okButton.Click += (sender, e) => { if (_citationStyle.Name != _nameTextBox.Text) { _citationStyle.Name = _nameTextBox.Text; _citationStyle.Dirty = true; } };
			Controls.AddRange(new Control[] { new System.Windows.Forms.Label { Text = "Name:", Location = new Point(12, 15), AutoSize = true }, _nameTextBox, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(362, 84);
			Text = "Citation style properties";
			_nameTextBox.Text = citationStyle.Name;
		}
	}
}
