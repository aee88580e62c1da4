/*
 * Extends a custom file dialog for adding a local file as an attachment, with move, copy and link
 * radio buttons, a rename check box and a link to a notes dialog. OnLoad resolves the project
 * folders into fields and preselects the action and rename flag from the program settings. It then
 * applies the folder rules, which OnFolderNameChanged reapplies on every navigation and which can
 * override the saved choice. After the dialog closes, callers read AttachmentAction, Rename and
 * Notes to decide how the file is taken into the project.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using StringUtility = System.StringUtility;
using Path2 = System.IO.Path2;
using GarvetroFileDialog = System.Windows.Forms.CustomFileDialog.FileDialogControlBase;

namespace ZenlaNia.Garvetro.Shell.Controls.FileDialogs
{
	public class LocalFileDialog : GarvetroFileDialog
	{
		#region Fields

		DirectoryInfo _garvetroFilesFolder;
		DirectoryInfo _garvetroCoversFolder;
		DirectoryInfo _recycleBinFolder;

		private System.ComponentModel.IContainer components;
		private ZenlaNia.Controls.RadioButton moveRadioButton;
		private ZenlaNia.Controls.RadioButton copyRadioButton;
		private ZenlaNia.Controls.RadioButton linkRadioButton;
		private ZenlaNia.Controls.Label recommendationLabel;
		private ZenlaNia.Controls.CheckBox renameCheckBox;
		private ZenlaNia.Controls.Label moreOptionsLabel;
		private ZenlaNia.Controls.Label titleLabel;

		#endregion

		#region Methods

		protected override void OnFolderNameChanged(IWin32Window sender, System.Windows.Forms.CustomFileDialog.PathChangedEventArgs e)
		{
			// A placeholder file name inside the new folder lets the file-based folder checks test
			// the folder itself.
			var node = new FileInfo(Path.Combine(e.Path, "temp.tmp"));

			// The source file is in the Garvetro recycle bin
			if (Path2.IsBelowFolder(node, _recycleBinFolder.FullName))
			{
				// The recycle bin is tested first, so a folder that is also below the attachments
				// folder still gets the move-only state; rename, link and more options are all
				// disabled here.
				moveRadioButton.Enabled = true;
				moveRadioButton.Checked = true;
				copyRadioButton.Enabled = false;
                renameCheckBox.Enabled = false;
                linkRadioButton.Enabled = false;
				moreOptionsLabel.Enabled = false;
			}
			// The source file is in the Garvetro FileFolder
			else if (Path2.IsBelowFolder(node, _garvetroFilesFolder.FullName))
			{
				// Inside the attachments folder only linking is offered: copy and move are
				// disabled and link is checked.
				moveRadioButton.Enabled = false;
				copyRadioButton.Enabled = false;
                renameCheckBox.Enabled = false;
				linkRadioButton.Checked = true;
				linkRadioButton.Enabled = true;
				moreOptionsLabel.Enabled = false;
			}
			// The source file is in a Garvetro AttachmentFolder
			else if (node.Directory.FullName.IndexOf("GarvetroFiles", StringComparison.OrdinalIgnoreCase) != -1 || node.Directory.FullName.IndexOf("GarvetroCovers", StringComparison.OrdinalIgnoreCase) != -1)
			{
				// Inside a folder whose path names GarvetroFiles or GarvetroCovers, a RecycleBin
				// segment allows only move; any other such folder allows only copy.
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
                // Unlike the other branches, this one leaves renameCheckBox as it was, so its
                // availability carries over from the previously visited folder.
                linkRadioButton.Enabled = false;
				moreOptionsLabel.Enabled = false;
			}
			// The source file is outside of Garvetro
			else if (!moreOptionsLabel.Enabled)
			{
				// A disabled more-options link marks that an earlier folder restricted the
				// options; leaving for an outside folder re-enables everything and resets the
				// choice to link, discarding any preselection from the settings. While the link is
				// still enabled nothing changes, so the first outside folder keeps the settings'
				// choice.
				moveRadioButton.Enabled = true;
				copyRadioButton.Enabled = true;
                renameCheckBox.Enabled = true;
				linkRadioButton.Checked = true;
				linkRadioButton.Enabled = true;
                moreOptionsLabel.Enabled = true;
			}

			base.OnFolderNameChanged(sender, e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The folders must be set before the OnFolderNameChanged call below, since its branch
			// tests dereference them.
			_garvetroFilesFolder = new DirectoryInfo(DialogOwner.Project.GetFolderPath(GarvetroFolder.AttachmentsFolder));
			_garvetroCoversFolder = new DirectoryInfo(DialogOwner.Project.GetFolderPath(GarvetroFolder.CoversFolder));
			_recycleBinFolder = new DirectoryInfo(DialogOwner.Project.GetFolderPath(GarvetroFolder.RecycleBinFolder));
			Localize();

			// Set initial dialog settings
			switch (Program.Settings.ElectronicLocations.AttachmentAction)
			{
				// The saved action is applied before the folder rules, so a starting folder inside
				// the project can still override it; an action outside these three cases leaves
				// the designer's default of copy.
				case AttachmentAction.Copy:
					copyRadioButton.Checked = true;
					break;

				case AttachmentAction.Move:
					moveRadioButton.Checked = true;
					break;

				case AttachmentAction.Link:
					linkRadioButton.Checked = true;
					break;
			}

            renameCheckBox.Checked = Program.Settings.ElectronicLocations.RenameWithGarvetroShortTitle;

			// initial dialog settings
			if (!string.IsNullOrEmpty(InitialDirectory))
			{
				// Runs the folder rules on the starting folder, which may replace the choice made
				// from the settings above.
				OnFolderNameChanged(this, new System.Windows.Forms.CustomFileDialog.PathChangedEventArgs(InitialDirectory));
			}			
			base.OnLoad(e);
		}
		#endregion

		#region Constructors

		public LocalFileDialog(ProjectShellForm dialogOwner)
		{
			// The owner is required because OnLoad and the more-options dialog both use it.
			if (dialogOwner == null)
				throw new ArgumentNullException("dialogOwner");

			InitializeComponent();
			DialogOwner = dialogOwner;
		}

		#endregion

		#region Properties

		public AttachmentAction AttachmentAction
		{
			get
			{
				// Move is tested before link and Copy is the fallback, so with no button checked
				// the result is Copy.
				if (moveRadioButton.Checked) return AttachmentAction.Move;
				if (linkRadioButton.Checked) return AttachmentAction.Link;
				return AttachmentAction.Copy;
			}
		}

		public new ProjectShellForm DialogOwner { get; private set; }

		/// <summary>
		/// Gets or sets the notes concerning the attachment.
		/// </summary>
		public string Notes { get; set; }

        public Boolean Rename
        {
            // Reports the check box state even while it is disabled, so a value set from the
            // settings still reaches the caller.
            get { return renameCheckBox.Checked; }
        }

		#endregion

		#region Custom Methods

		private void Localize()
		{
			titleLabel.Text = ZenlaNia.Resources.ControlTexts.FileDialog_titleLabel;
			copyRadioButton.Text = ZenlaNia.Resources.ControlTexts.FileDialog_copyRadioButton_Files;
			moveRadioButton.Text = ZenlaNia.Resources.ControlTexts.FileDialog_moveRadioButton_Files;
            renameCheckBox.Text = ZenlaNia.Resources.ControlTexts.FileDialog_renameCheckBox;
			linkRadioButton.Text = ZenlaNia.Resources.ControlTexts.FileDialog_linkRadioButton;
			recommendationLabel.Text = ZenlaNia.Resources.ControlTexts.FileDialog_linkRecommendationLabel;
			moreOptionsLabel.Text = ZenlaNia.Resources.ControlTexts.FileDialog_moreOptionsLabel;
			moreOptionsLabel.AutoSize = true;
			// Asks for the preferred size at the label's fixed width so the height grows to fit
			// the localized text if it wraps.
			recommendationLabel.Height = recommendationLabel.GetPreferredSize(new System.Drawing.Size(recommendationLabel.Width, 0)).Height;
		}

		#endregion

		#region Event handlers

		private void moreOptionsLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Notes are cleaned on the way into the editor and again on the way out; cancelling
			// leaves Notes unchanged.
			using (var dlg = new LocalFileMoreOptionsDialog(DialogOwner))
			{
				dlg.notesEditor.Text = StringUtility.Clean(this.Notes);
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					this.Notes = StringUtility.Clean(dlg.notesEditor.Text);
				}
			}
		}

		private void recommendationLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// Opens a web page through the system's default handler; a failure is logged as a
				// warning rather than shown to the user.
				Process.Start("http://www.refmanager.example/linkfiles");
			}
			catch (Exception ex)
			{
				Gibraltar.Agent.Log.Warning(ex, string.Empty, ex.Message, null, new object[0]);
			}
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
			this.moveRadioButton = new ZenlaNia.Controls.RadioButton();
			this.copyRadioButton = new ZenlaNia.Controls.RadioButton();
			this.linkRadioButton = new ZenlaNia.Controls.RadioButton();
			this.recommendationLabel = new ZenlaNia.Controls.Label();
			this.renameCheckBox = new ZenlaNia.Controls.CheckBox();
			this.moreOptionsLabel = new ZenlaNia.Controls.Label();
			this.titleLabel = new ZenlaNia.Controls.Label();
			this.SuspendLayout();
			// 
			// moveRadioButton
			// 
			this.moveRadioButton.AutoSize = true;
			this.moveRadioButton.Location = new System.Drawing.Point(10, 88);
			this.moveRadioButton.Name = "moveRadioButton";
			this.moveRadioButton.Size = new System.Drawing.Size(180, 17);
			this.moveRadioButton.TabIndex = 2;
			this.moveRadioButton.Text = "Verschieben in das Garvetro-Projekt";
			this.moveRadioButton.UseVisualStyleBackColor = true;
			// 
			// copyRadioButton
			// 
			this.copyRadioButton.AutoSize = true;
			this.copyRadioButton.Checked = true;
			this.copyRadioButton.Location = new System.Drawing.Point(10, 70);
			this.copyRadioButton.Name = "copyRadioButton";
			this.copyRadioButton.Size = new System.Drawing.Size(163, 17);
			this.copyRadioButton.TabIndex = 1;
			this.copyRadioButton.TabStop = true;
			this.copyRadioButton.Text = "Kopieren in das Garvetro-Projekt";
			this.copyRadioButton.UseVisualStyleBackColor = true;
			// 
			// linkRadioButton
			// 
			this.linkRadioButton.AutoSize = true;
			this.linkRadioButton.Location = new System.Drawing.Point(10, 145);
			this.linkRadioButton.Name = "linkRadioButton";
			this.linkRadioButton.Size = new System.Drawing.Size(258, 17);
			this.linkRadioButton.TabIndex = 3;
			this.linkRadioButton.Text = "Nur Verknüpfen, ohne den Speicherort zu ändern";
			this.linkRadioButton.UseVisualStyleBackColor = true;
			// 
			// recommendationLabel
			// 
			this.recommendationLabel.Location = new System.Drawing.Point(29, 163);
			this.recommendationLabel.Name = "recommendationLabel";
			this.recommendationLabel.Size = new System.Drawing.Size(280, 13);
			this.recommendationLabel.Style = ZenlaNia.Controls.LabelStyle.Link;
			this.recommendationLabel.TabIndex = 4;
			this.recommendationLabel.Text = "Wir empfehlen, die Datei zu kopieren oder zu verschieben";
			this.recommendationLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.recommendationLabel_LinkClicked);
			// 
			// renameCheckBox
			// 
			this.renameCheckBox.AutoSize = true;
			this.renameCheckBox.Location = new System.Drawing.Point(10, 109);
			this.renameCheckBox.Name = "renameCheckBox";
			this.renameCheckBox.Size = new System.Drawing.Size(257, 17);
			this.renameCheckBox.TabIndex = 5;
			this.renameCheckBox.Text = "Garvetro-Kurztitel als neuen Dateinamen verwenden";
			this.renameCheckBox.UseVisualStyleBackColor = true;
			// 
			// moreOptionsLabel
			// 
			this.moreOptionsLabel.Location = new System.Drawing.Point(210, 204);
			this.moreOptionsLabel.Name = "moreOptionsLabel";
			this.moreOptionsLabel.Size = new System.Drawing.Size(99, 13);
			this.moreOptionsLabel.Style = ZenlaNia.Controls.LabelStyle.Link;
			this.moreOptionsLabel.TabIndex = 6;
			this.moreOptionsLabel.Text = "Weitere Optionen...";
			this.moreOptionsLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.moreOptionsLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.moreOptionsLabel_LinkClicked);
			// 
			// titleLabel
			// 
			this.titleLabel.Location = new System.Drawing.Point(10, 30);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(175, 21);
			this.titleLabel.Style = ZenlaNia.Controls.LabelStyle.Title;
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Dateioptionen für Garvetro";
			// 
			// LocalFileDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.copyRadioButton);
			this.Controls.Add(this.moveRadioButton);
			this.Controls.Add(this.linkRadioButton);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.renameCheckBox);
			this.Controls.Add(this.moreOptionsLabel);
			this.Controls.Add(this.recommendationLabel);
			this.Name = "LocalFileDialog";
			this.Padding = new System.Windows.Forms.Padding(10, 54, 10, 250);
			this.Size = new System.Drawing.Size(330, 450);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
