using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Lists drives (AddDrives) under a message and lets the user pick one; OK is enabled once a
	/// drive is selected. Browse (if enabled) adds the drive of a folder chosen by the user.
	/// </summary>
	public class DriveSelectionDialog : FormBase
	{
		readonly System.Windows.Forms.Label _messageLabel;
		readonly ListBox _drivesListBox;
		readonly System.Windows.Forms.Button _browseButton;
		readonly System.Windows.Forms.Button _okButton;

		public DriveSelectionDialog()
		{
			ClientSize = new System.Drawing.Size(420, 260);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;

			_messageLabel = new System.Windows.Forms.Label { Left = 12, Top = 12, Width = 396, Height = 32 };
			// Each drive shows its Name, e.g. "C:\".
			_drivesListBox = new ListBox { Left = 12, Top = 48, Width = 300, Height = 200, DisplayMember = nameof(DriveInfo.Name) };
			// OK is enabled exactly while a drive is selected.
			_drivesListBox.SelectedIndexChanged += (s, e) => _okButton.Enabled = SelectedDrive != null;
			// A double-click closes as OK only on a selected drive; a double-click with no
			// selection does nothing.
			_drivesListBox.DoubleClick += (s, e) => { if (SelectedDrive != null) { DialogResult = DialogResult.OK; } };
			_browseButton = new System.Windows.Forms.Button { Text = "Browse...", Left = 324, Top = 48, Width = 84 };
			_browseButton.Click += browseButton_Click;
			_okButton = new System.Windows.Forms.Button { Text = "OK", Left = 324, Top = 192, Width = 84, DialogResult = DialogResult.OK, Enabled = false };
			var cancelButton = new System.Windows.Forms.Button { Text = "Cancel", Left = 324, Top = 224, Width = 84, DialogResult = DialogResult.Cancel };

			Controls.AddRange(new Control[] { _messageLabel, _drivesListBox, _browseButton, _okButton, cancelButton });
			AcceptButton = _okButton;
			CancelButton = cancelButton;
		}

		public string Message
		{
			get => _messageLabel.Text;
			set => _messageLabel.Text = value;
		}

		public bool BrowseButtonEnabled
		{
			get => _browseButton.Enabled;
			set => _browseButton.Enabled = value;
		}

		public DriveInfo SelectedDrive => _drivesListBox.SelectedItem as DriveInfo;

		public void AddDrives(IEnumerable<DriveInfo> drives)
		{
			foreach (var drive in drives)
			{
				_drivesListBox.Items.Add(drive);
			}
			// The first drive is selected only when nothing is; a selection from an earlier call
			// is kept. An empty list stays without a selection.
			if (_drivesListBox.SelectedIndex < 0 && _drivesListBox.Items.Count > 0)
			{
				_drivesListBox.SelectedIndex = 0;
			}
		}

		void browseButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new FolderBrowserDialog())
			{
				if (dialog.ShowDialog(this) != DialogResult.OK) return;
				// The folder's root: "D:\Data\Texts" gives drive "D:\".
				var drive = new DriveInfo(Path.GetPathRoot(dialog.SelectedPath));
				// Add returns the new index, so the added drive becomes the selection and OK is
				// enabled.
				_drivesListBox.SelectedIndex = _drivesListBox.Items.Add(drive);
			}
		}
	}
}
