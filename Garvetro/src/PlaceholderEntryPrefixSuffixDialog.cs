using System;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.Citations;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Edits the text put before and after one placeholder entry's citation ("FormatPrefixSuffix" of the format
	/// publication form); the form writes <see cref="Prefix"/> and <see cref="Suffix"/> to the entry on OK.
	/// </summary>
	public partial class PlaceholderEntryPrefixSuffixDialog : ProjectShellForm
	{
		RawFileFormatPlaceholderEntry _entry;

		public PlaceholderEntryPrefixSuffixDialog(ProjectShellForm dialogOwner, RawFileFormatPlaceholderEntry entry) : base(dialogOwner)
		{
			InitializeComponent();
			_entry = entry;
		}

		/// <summary>
		/// Read live from the editor; this dialog only reads _entry, so the caller must copy Prefix
		/// and Suffix back after OK.
		/// </summary>
		public string Prefix => prefixEditor.Text;

		public string Suffix => suffixEditor.Text;

		protected override void OnLoad(EventArgs e)
		{
			// Null on the entry shows as an empty box, and the filling comes before base.OnLoad so
			// anything it runs sees the entry's values.
			prefixEditor.Text = _entry.Prefix ?? string.Empty;
			suffixEditor.Text = _entry.Suffix ?? string.Empty;

			base.OnLoad(e);
		}

		public override void Localize()
		{
			LocalizationSupport.LocalizeControls(this, prefixLabel, suffixLabel, okButton, cancelledButton);
			base.Localize();
		}

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private Panel contentPanel;
		private ZenlaNia.Controls.Label prefixLabel;
		private ZenlaNia.Controls.TextEditor prefixEditor;
		private ZenlaNia.Controls.Label suffixLabel;
		private ZenlaNia.Controls.TextEditor suffixEditor;
		private ZenlaNia.Controls.Button okButton;
		private ZenlaNia.Controls.Button cancelledButton;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			contentPanel = new Panel();
			prefixLabel = new ZenlaNia.Controls.Label();
			prefixEditor = new ZenlaNia.Controls.TextEditor();
			suffixLabel = new ZenlaNia.Controls.Label();
			suffixEditor = new ZenlaNia.Controls.TextEditor();
			okButton = new ZenlaNia.Controls.Button();
			cancelledButton = new ZenlaNia.Controls.Button();
			contentPanel.SuspendLayout();
			SuspendLayout();

			prefixLabel.Location = new System.Drawing.Point(0, 3);
			prefixLabel.Name = "prefixLabel";
			prefixLabel.Size = new System.Drawing.Size(100, 15);
			prefixLabel.TabIndex = 0;
			prefixLabel.Text = "Prefix:";

			prefixEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			prefixEditor.Location = new System.Drawing.Point(108, 0);
			prefixEditor.Name = "prefixEditor";
			prefixEditor.Size = new System.Drawing.Size(172, 21);
			prefixEditor.TabIndex = 1;

			suffixLabel.Location = new System.Drawing.Point(0, 34);
			suffixLabel.Name = "suffixLabel";
			suffixLabel.Size = new System.Drawing.Size(100, 15);
			suffixLabel.TabIndex = 2;
			suffixLabel.Text = "Suffix:";

			suffixEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			suffixEditor.Location = new System.Drawing.Point(108, 31);
			suffixEditor.Name = "suffixEditor";
			suffixEditor.Size = new System.Drawing.Size(172, 21);
			suffixEditor.TabIndex = 3;

			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new System.Drawing.Point(104, 72);
			okButton.Name = "okButton";
			okButton.Size = new System.Drawing.Size(85, 23);
			okButton.TabIndex = 4;
			okButton.Text = "OK";

			cancelledButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelledButton.DialogResult = DialogResult.Cancel;
			cancelledButton.Location = new System.Drawing.Point(195, 72);
			cancelledButton.Name = "cancelledButton";
			cancelledButton.Size = new System.Drawing.Size(85, 23);
			cancelledButton.TabIndex = 5;
			cancelledButton.Text = "Cancel";

			contentPanel.Controls.Add(prefixLabel);
			contentPanel.Controls.Add(prefixEditor);
			contentPanel.Controls.Add(suffixLabel);
			contentPanel.Controls.Add(suffixEditor);
			contentPanel.Controls.Add(okButton);
			contentPanel.Controls.Add(cancelledButton);
			contentPanel.Dock = DockStyle.Fill;
			contentPanel.Name = "contentPanel";
			contentPanel.TabIndex = 0;

			AcceptButton = okButton;
			CancelButton = cancelledButton;
			ClientSize = new System.Drawing.Size(320, 125);
			Controls.Add(contentPanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PlaceholderEntryPrefixSuffixDialog";
			Padding = new Padding(20, 20, 20, 10);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Prefix and suffix";
			contentPanel.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion
	}
}
