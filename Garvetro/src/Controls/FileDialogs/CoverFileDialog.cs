/*
 * Extends a custom file dialog for choosing a cover image, adding copy and move radio buttons
 * whose availability depends on the folder being browsed. OnLoad resolves the project's
 * attachments, covers and recycle bin folders into fields. OnFolderNameChanged compares each new
 * folder against those fields, so OnLoad must run before any folder change is handled. When the
 * user confirms a file, MSFileDialog_FileOk tries to open it as an image and records the outcome
 * in IsValidImage and EnableOkButton. Callers read AttachmentAction after the dialog closes to
 * learn whether the chosen file should be moved or copied.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Path2 = System.IO.Path2;
using GarvetroFileDialog = System.Windows.Forms.CustomFileDialog.FileDialogControlBase;

namespace ZenlaNia.Garvetro.Shell.Controls.FileDialogs
{
	public class CoverFileDialog : GarvetroFileDialog
	{
		#region Fields

		DirectoryInfo _garvetroFilesFolder;
		DirectoryInfo _garvetroCoversFolder;
		DirectoryInfo _recycleBinFolder;

		private System.ComponentModel.IContainer components;
		private ZenlaNia.Controls.Label titleLabel;
		private ZenlaNia.Controls.RadioButton copyRadioButton;
		private ZenlaNia.Controls.RadioButton moveRadioButton;

		#endregion

		#region Methods

		/// <summary>
		/// Validates the picked file by loading it into an image viewer: only an OK load status
		/// marks it valid, and any other status or an exception disables OK and clears
		/// IsValidImage.
		/// </summary>
		protected override void MSFileDialog_FileOk(object sender, CancelEventArgs e)
		{
			try
			{
				if (!File.Exists(FileName))
				{
					IsValidImage = false;
					EnableOkButton = false;
					// This early return for a missing file skips the base handler, unlike the
					// other two outcomes, which fall through to it.
					return;
				}

				using (var viewer = new global::ZenlaNia.Controls.ImageViewer())
				{
					var result = viewer.DisplayFromFile(FileName);
					// The document is closed right after the status is read because only the load
					// result is needed, not the displayed image.
					viewer.CloseDocument();
					switch (result)
					{
						case GdPicture.GdPictureStatus.OK:
							IsValidImage = true;
							EnableOkButton = true;
							break;
						default:
							IsValidImage = false;
							EnableOkButton = false;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				IsValidImage = false;
				EnableOkButton = false;
				// The exception is logged as a warning and not rethrown, so an unreadable file
				// only leaves the image marked invalid.
				Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message, null, new object[0]);
			}
			base.MSFileDialog_FileOk(sender, e);
		}

		protected override void OnFolderNameChanged(IWin32Window sender, System.Windows.Forms.CustomFileDialog.PathChangedEventArgs e)
		{
			// A placeholder file name inside the new folder lets the file-based check test the
			// folder itself; for e.Path C:\P\Covers the tested node is C:\P\Covers\temp.tmp.
			var node = new FileInfo(Path.Combine(e.Path, "temp.tmp"));

			// The source file is in the Garvetro recycle bin
			if (Path2.IsBelowFolder(node, _recycleBinFolder.FullName))
			{
				// Branches are tried in order, so a folder below the recycle bin gets the
				// move-only state even if it also lies below the attachments or covers folder.
				moveRadioButton.Enabled = true;
				moveRadioButton.Checked = true;
				copyRadioButton.Enabled = false;
			}
			// The source file is in the Garvetro FileFolder
			else if (Path2.IsBelowFolder(node, _garvetroFilesFolder.FullName))
			{
				moveRadioButton.Enabled = false;
				copyRadioButton.Enabled = true;
				copyRadioButton.Checked = true;
			}
			// The source file is in the Garvetro CoverFolder
			else if (Path2.IsBelowFolder(node, _garvetroCoversFolder.FullName))
			{
				// Inside the covers folder both options are disabled and unchecked;
				// AttachmentAction then falls back to Copy because move is not checked.
				moveRadioButton.Enabled = false;
				moveRadioButton.Checked = false;
				copyRadioButton.Enabled = false;
				copyRadioButton.Checked = false;
			}
			// Check if the node directory name is GarvetroFiles or GarvetroCovers
			else if (node.Directory.FullName.IndexOf("GarvetroFiles", StringComparison.OrdinalIgnoreCase) != -1 || node.Directory.FullName.IndexOf("GarvetroCovers", StringComparison.OrdinalIgnoreCase) != -1)
			{
				// This fallback matches folder names as substrings of the full path, so for
				// example D:\Backup\GarvetroFiles\RecycleBin takes this move-only branch even
				// though it is not the project's own recycle bin.
				if (node.Directory.FullName.IndexOf("RecycleBin", StringComparison.OrdinalIgnoreCase) != -1)
				{
					copyRadioButton.Enabled = false;
					moveRadioButton.Enabled = true;
					moveRadioButton.Checked = true;
				}
				else
				{
					copyRadioButton.Enabled = true;
					copyRadioButton.Checked = true;
					moveRadioButton.Enabled = false;
				}
			}
			// The source file is outside of Garvetro
			else if (!copyRadioButton.Enabled ||
					 !moveRadioButton.Enabled)
			{
				// Only availability is restored here; the checked state left by an earlier folder
				// stays, so after leaving the covers folder neither button is checked until the
				// user picks one.
				moveRadioButton.Enabled = true;
				copyRadioButton.Enabled = true;
			}

			base.OnFolderNameChanged(sender, e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// These folders must be set before OnFolderNameChanged runs, since every branch test
			// there dereferences them.
			_garvetroFilesFolder = new DirectoryInfo(DialogOwner.Project.GetFolderPath(GarvetroFolder.AttachmentsFolder));
			_garvetroCoversFolder = new DirectoryInfo(DialogOwner.Project.GetFolderPath(GarvetroFolder.CoversFolder));
			_recycleBinFolder = new DirectoryInfo(DialogOwner.Project.GetFolderPath(GarvetroFolder.RecycleBinFolder));
			Localize();

			// initial dialog settings
			if (!string.IsNullOrEmpty(InitialDirectory))
			{
				// Applies the folder rules to the starting folder so the options match it before
				// the user navigates.
				OnFolderNameChanged(this, new System.Windows.Forms.CustomFileDialog.PathChangedEventArgs(InitialDirectory));
			}
			base.OnLoad(e);
		}

		#endregion

		#region Constructors

		public CoverFileDialog(ProjectShellForm dialogOwner)
		{
			// Rejects a missing owner up front because OnLoad reads the project folders through
			// it.
			if (dialogOwner == null)
				throw new ArgumentNullException("dialogOwner");

			InitializeComponent();
			DialogOwner = dialogOwner;

			this.Filter = ZenlaNia.Resources.FileDialogFilters.Cover;
		}

		#endregion

		#region Properties

		public AttachmentAction AttachmentAction
		{
			get
			{
				// Move wins when checked; in every other state, including neither button checked,
				// the result is Copy.
				if (moveRadioButton.Checked) return AttachmentAction.Move;
				return AttachmentAction.Copy;
			}
		}

		public new ProjectShellForm DialogOwner { get; private set; }
		public bool IsValidImage { get; private set; }

		#endregion
		
		#region Custom Methods

		private void Localize()
		{
			// Replaces the designer's fixed texts with the resource strings for cover dialogs.
			titleLabel.Text = ZenlaNia.Resources.ControlTexts.FileDialog_titleLabel;
			copyRadioButton.Text = ZenlaNia.Resources.ControlTexts.FileDialog_copyRadioButton_Covers;
			moveRadioButton.Text = ZenlaNia.Resources.ControlTexts.FileDialog_moveRadioButton_Covers;
		}
		#endregion

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.titleLabel = new ZenlaNia.Controls.Label();
			this.copyRadioButton = new ZenlaNia.Controls.RadioButton();
			this.moveRadioButton = new ZenlaNia.Controls.RadioButton();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Location = new System.Drawing.Point(10, 30);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(175, 21);
			this.titleLabel.Style = ZenlaNia.Controls.LabelStyle.Title;
			this.titleLabel.TabIndex = 3;
			this.titleLabel.Text = "Dateioptionen für Garvetro";
			// 
			// copyRadioButton
			// 
			this.copyRadioButton.AutoSize = true;
			this.copyRadioButton.Checked = true;
			this.copyRadioButton.Location = new System.Drawing.Point(10, 70);
			this.copyRadioButton.Name = "copyRadioButton";
			this.copyRadioButton.Size = new System.Drawing.Size(163, 17);
			this.copyRadioButton.TabIndex = 4;
			this.copyRadioButton.TabStop = true;
			this.copyRadioButton.Text = "Kopieren in das Garvetro-Projekt";
			this.copyRadioButton.UseVisualStyleBackColor = true;
			// 
			// moveRadioButton
			// 
			this.moveRadioButton.AutoSize = true;
			this.moveRadioButton.Location = new System.Drawing.Point(10, 88);
			this.moveRadioButton.Name = "moveRadioButton";
			this.moveRadioButton.Size = new System.Drawing.Size(180, 17);
			this.moveRadioButton.TabIndex = 5;
			this.moveRadioButton.Text = "Verschieben in das Garvetro-Projekt";
			this.moveRadioButton.UseVisualStyleBackColor = true;
			// 
			// CoverFileDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.copyRadioButton);
			this.Controls.Add(this.moveRadioButton);
			this.DefaultViewMode = System.Windows.Forms.CustomFileDialog.FolderViewMode.Icon;
			this.Name = "CoverFileDialog";
			this.Padding = new System.Windows.Forms.Padding(10, 36, 10, 113);
			this.Size = new System.Drawing.Size(300, 385);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
