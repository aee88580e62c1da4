/*
 * Shows a Windows Forms options dialog for four PickerSettings flags. The constructor builds the
 * controls and then scales the form and some of its controls for the screen DPI. OnLoad copies the
 * current settings into the check boxes, and the OK button writes them back before closing the
 * dialog with OK. Localize replaces the German designer texts with resource strings, and Ctrl+T
 * reveals the hidden trace check box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Garvetro.IEPicker.Properties;

namespace ZenlaNia.Garvetro.IEPicker.Dialogs
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class OptionsDialog : FormBase
	{
		#region Fields

		private IContainer components = null;
		private Button okButton;
		private Label isbnInfoLabel;
		private Label hunterInfoLabel;
		private CheckBox hunterOnOffCheckBox;
		private CheckBox enableTraceCheckBox;
		private CheckBox showImportMsgboxCheckBox;
		private Label isbnTitleLabel;
		private CheckBox isbnOnOffCheckBox;
		private Label hunterTitleLabel;
		private Label lineLabel;
		private Label versionLabel;
		private Label showImportMsgboxTitleLabel;
		private Label showImportMsgboxInfoLabel;
		#endregion

		#region Methods

		protected override bool ProcessCmdKey(ref Message m, Keys keyData)
		{
			// Masking with KeyCode isolates the key from its modifiers, so Ctrl+Shift+T also
			// matches; returning true marks the key as handled.
			if ((keyData & Keys.Control) != 0 && (keyData & Keys.KeyCode) == Keys.T)
			{
				enableTraceCheckBox.Visible = true;
				return true;
			}

			return base.ProcessCmdKey(ref m, keyData);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Runs after the constructor has created the controls, so the check boxes exist when
			// the settings are copied into them.
			InitializeSettings();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Constructors

		internal OptionsDialog()
		{
			Application.EnableVisualStyles();

			InitializeComponent();

			using (var g = CreateGraphics())
			{
				// InitializeComponent sets AutoScaleMode to None, so only the sizes and positions
				// listed here change; at 144 DPI the factor is 1.5, and a width of 600 becomes
				// 900, with each cast truncating any fraction.
				double scaleFactor = g.DpiX / 96f;
				Width = (int) (scaleFactor * Width);
				Height = (int) (scaleFactor * Height);
				isbnInfoLabel.Width = (int) (isbnInfoLabel.Width*scaleFactor);
				isbnInfoLabel.Height = (int) (isbnInfoLabel.Height*scaleFactor);
				isbnOnOffCheckBox.Top = (int) (isbnOnOffCheckBox.Top*scaleFactor);
				hunterTitleLabel.Top = (int) (hunterTitleLabel.Top * scaleFactor);
				hunterInfoLabel.Top = (int) (hunterInfoLabel.Top * scaleFactor);
				hunterInfoLabel.Width = (int) (hunterInfoLabel.Width * scaleFactor);
				hunterInfoLabel.Height = (int) (hunterInfoLabel.Height * scaleFactor);
				hunterOnOffCheckBox.Top = (int)(hunterOnOffCheckBox.Top * scaleFactor);
				showImportMsgboxTitleLabel.Top = (int) (showImportMsgboxTitleLabel.Top * scaleFactor);
				showImportMsgboxInfoLabel.Top = (int) (showImportMsgboxInfoLabel.Top * scaleFactor);
				showImportMsgboxInfoLabel.Width = (int) (showImportMsgboxInfoLabel.Width * scaleFactor);
				showImportMsgboxInfoLabel.Height = (int) (showImportMsgboxInfoLabel.Height * scaleFactor);
			}
		}
		#endregion

		#region Private Methods

		private void Accept()
		{
			try
			{
				// If one assignment throws, the remaining flags are not written; the exception is
				// traced and not rethrown.
				PickerSettings.EnableTrace = enableTraceCheckBox.Checked;
				PickerSettings.DetectIsbnDoi = isbnOnOffCheckBox.Checked;
				PickerSettings.EnableHunter = hunterOnOffCheckBox.Checked;
				PickerSettings.ShowImportMsgBox = showImportMsgboxCheckBox.Checked;
			}
			catch (Exception e)
			{
				PickerEngine.Trace(e, nameof(Accept));
			}
		}
		private void InitializeSettings()
		{
			isbnOnOffCheckBox.Checked = PickerSettings.DetectIsbnDoi;
			hunterOnOffCheckBox.Checked = PickerSettings.EnableHunter;
			enableTraceCheckBox.Checked = PickerSettings.EnableTrace;
			// The trace box stays hidden unless tracing is already on, until Ctrl+T shows it.
			enableTraceCheckBox.Visible = enableTraceCheckBox.Checked;
			showImportMsgboxCheckBox.Checked = PickerSettings.ShowImportMsgBox;
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(OptionsDialog));
			showImportMsgboxCheckBox = new CheckBox();
			hunterOnOffCheckBox = new CheckBox();
			hunterInfoLabel = new Label();
			isbnInfoLabel = new Label();
			okButton = new Button();
			enableTraceCheckBox = new CheckBox();
			isbnTitleLabel = new Label();
			isbnOnOffCheckBox = new CheckBox();
			hunterTitleLabel = new Label();
			lineLabel = new Label();
			versionLabel = new Label();
			showImportMsgboxTitleLabel = new Label();
			showImportMsgboxInfoLabel = new Label();
			SuspendLayout();
			//
			// showImportMsgboxCheckBox
			//
			showImportMsgboxCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			showImportMsgboxCheckBox.Location = new Point(24, 422);
			showImportMsgboxCheckBox.Margin = new Padding(3, 10, 3, 3);
			showImportMsgboxCheckBox.Name = "showImportMsgboxCheckBox";
			showImportMsgboxCheckBox.Size = new Size(533, 25);
			showImportMsgboxCheckBox.TabIndex = 3;
			showImportMsgboxCheckBox.Text = "Meldungen aktivieren";
			showImportMsgboxCheckBox.UseVisualStyleBackColor = true;
			//
			// hunterOnOffCheckBox
			//
			hunterOnOffCheckBox.AutoSize = true;
			hunterOnOffCheckBox.Location = new Point(24, 293);
			hunterOnOffCheckBox.Margin = new Padding(3, 10, 3, 3);
			hunterOnOffCheckBox.Name = "hunterOnOffCheckBox";
			hunterOnOffCheckBox.Size = new Size(296, 19);
			hunterOnOffCheckBox.TabIndex = 0;
			hunterOnOffCheckBox.Text = "Suchresultate auf Webseiten automatisch erkennen";
			hunterOnOffCheckBox.UseVisualStyleBackColor = true;
			//
			// hunterInfoLabel
			//
			hunterInfoLabel.Location = new Point(21, 201);
			hunterInfoLabel.Margin = new Padding(3, 10, 3, 0);
			hunterInfoLabel.Name = "hunterInfoLabel";
			hunterInfoLabel.Size = new Size(536, 82);
			hunterInfoLabel.TabIndex = 0;
			hunterInfoLabel.Tag = "";
			hunterInfoLabel.Text = "Garvetro Hunter unterstützen den Picker bei der Erkennung von Suchresultaten auf Webseiten. Wählen Sie hier wie der Picker Sie auf die Resultate aufmerksam machen soll, die ein Hunter gefunden hat.";
			//
			// isbnInfoLabel
			//
			isbnInfoLabel.Location = new Point(21, 51);
			isbnInfoLabel.Margin = new Padding(22, 10, 3, 0);
			isbnInfoLabel.Name = "isbnInfoLabel";
			isbnInfoLabel.Size = new Size(536, 65);
			isbnInfoLabel.TabIndex = 0;
			isbnInfoLabel.Text = resources.GetString("isbnInfoLabel.Text");
			//
			// okButton
			//
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.Location = new Point(472, 472);
			okButton.Name = "okButton";
			okButton.Size = new Size(85, 23);
			okButton.TabIndex = 0;
			okButton.Text = "OK";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new EventHandler(okButton_Click);
			//
			// enableTraceCheckBox
			//
			enableTraceCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			enableTraceCheckBox.Location = new Point(220, 474);
			enableTraceCheckBox.Name = "enableTraceCheckBox";
			enableTraceCheckBox.Size = new Size(191, 20);
			enableTraceCheckBox.TabIndex = 3;
			enableTraceCheckBox.Text = "Ablaufverfolgung aktivieren.";
			enableTraceCheckBox.UseVisualStyleBackColor = true;
			enableTraceCheckBox.Visible = false;
			//
			// isbnTitleLabel
			//
			isbnTitleLabel.AutoSize = true;
			isbnTitleLabel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
			isbnTitleLabel.ForeColor = Color.FromArgb(21, 66, 139);
			isbnTitleLabel.Location = new Point(20, 20);
			isbnTitleLabel.Name = "isbnTitleLabel";
			isbnTitleLabel.Size = new Size(391, 21);
			isbnTitleLabel.TabIndex = 4;
			isbnTitleLabel.Text = "ISB-Nummern und DOI-Adresse automatisch erkennen";
			//
			// isbnOnOffCheckBox
			//
			isbnOnOffCheckBox.AutoSize = true;
			isbnOnOffCheckBox.Location = new Point(24, 126);
			isbnOnOffCheckBox.Margin = new Padding(3, 10, 3, 3);
			isbnOnOffCheckBox.Name = "isbnOnOffCheckBox";
			isbnOnOffCheckBox.Size = new Size(385, 19);
			isbnOnOffCheckBox.TabIndex = 5;
			isbnOnOffCheckBox.Text = "ISBN- und DOI-Recherche nutzen; das Garvetro-Icon wird eingeblendet";
			isbnOnOffCheckBox.UseVisualStyleBackColor = true;
			//
			// hunterTitleLabel
			//
			hunterTitleLabel.AutoSize = true;
			hunterTitleLabel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
			hunterTitleLabel.ForeColor = Color.FromArgb(21, 66, 139);
			hunterTitleLabel.Location = new Point(20, 170);
			hunterTitleLabel.Margin = new Padding(3, 20, 3, 0);
			hunterTitleLabel.Name = "hunterTitleLabel";
			hunterTitleLabel.Size = new Size(387, 21);
			hunterTitleLabel.TabIndex = 6;
			hunterTitleLabel.Text = "Suchresultate aus Datenbanken schneller übernehmen";
			//
			// lineLabel
			//
			lineLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lineLabel.BackColor = SystemColors.ControlLight;
			lineLabel.Location = new Point(1, 455);
			lineLabel.Margin = new Padding(1, 0, 1, 0);
			lineLabel.Name = "lineLabel";
			lineLabel.Size = new Size(567, 1);
			lineLabel.TabIndex = 7;
			//
			// versionLabel
			//
			versionLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			versionLabel.AutoSize = true;
			versionLabel.Location = new Point(21, 476);
			versionLabel.Name = "versionLabel";
			versionLabel.Size = new Size(141, 15);
			versionLabel.TabIndex = 8;
			versionLabel.Text = "Picker Version: 2012.09.25";
			//
			// showImportMsgboxTitleLabel
			//
			showImportMsgboxTitleLabel.AutoSize = true;
			showImportMsgboxTitleLabel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
			showImportMsgboxTitleLabel.ForeColor = Color.FromArgb(21, 66, 139);
			showImportMsgboxTitleLabel.Location = new Point(20, 337);
			showImportMsgboxTitleLabel.Margin = new Padding(3, 20, 3, 0);
			showImportMsgboxTitleLabel.Name = "showImportMsgboxTitleLabel";
			showImportMsgboxTitleLabel.Size = new Size(155, 21);
			showImportMsgboxTitleLabel.TabIndex = 9;
			showImportMsgboxTitleLabel.Text = "Meldungen anzeigen";
			//
			// showImportMsgboxInfoLabel
			//
			showImportMsgboxInfoLabel.Location = new Point(21, 368);
			showImportMsgboxInfoLabel.Margin = new Padding(3, 10, 3, 0);
			showImportMsgboxInfoLabel.Name = "showImportMsgboxInfoLabel";
			showImportMsgboxInfoLabel.Size = new Size(536, 44);
			showImportMsgboxInfoLabel.TabIndex = 10;
			showImportMsgboxInfoLabel.Tag = "";
			showImportMsgboxInfoLabel.Text = "nachdem Sie Daten aus Ihrem Browser in Ihr Garvetro-Projekt gesendet haben, meldet der Picker den Abschluss des Datentransfers.";
			//
			// OptionsDialog
			//
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.White;
			ClientSize = new Size(569, 505);
			Controls.Add(showImportMsgboxInfoLabel);
			Controls.Add(showImportMsgboxTitleLabel);
			Controls.Add(versionLabel);
			Controls.Add(lineLabel);
			Controls.Add(showImportMsgboxCheckBox);
			Controls.Add(hunterOnOffCheckBox);
			Controls.Add(hunterTitleLabel);
			Controls.Add(isbnOnOffCheckBox);
			Controls.Add(hunterInfoLabel);
			Controls.Add(isbnTitleLabel);
			Controls.Add(enableTraceCheckBox);
			Controls.Add(isbnInfoLabel);
			Controls.Add(okButton);
			Font = new Font("Segoe UI", 9F);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)resources.GetObject("$this.Icon");
			Margin = new Padding(3, 4, 3, 4);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "OptionsDialog";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Garvetro Picker";
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		#region Internal Methods

		internal override void Localize()
		{
			try
			{
				okButton.Text = Resources.OK;
				isbnOnOffCheckBox.Text = Resources.OptionsDialog_IsbnOnOffCheckbox;
				isbnTitleLabel.Text = Resources.OptionsDialog_IsbnTitleLabel;
				isbnInfoLabel.Text = Resources.OptionsDialog_IsbnInfoLabel;
				hunterInfoLabel.Text = Resources.OptionsDialog_HunterInfoLabel;
				hunterTitleLabel.Text = Resources.OptionsDialog_HunterTitleLabel;
				hunterOnOffCheckBox.Text = Resources.OptionsDialog_HunterOnOffCheckbox;
				showImportMsgboxCheckBox.Text = Resources.OptionsDialog_ShowImportMsgBoxCheckBox;
				showImportMsgboxInfoLabel.Text = Resources.OptionsDialog_ShowImportMsgboxInfoLabel;
				showImportMsgboxTitleLabel.Text = Resources.OptionsDialog_ShowImportMsgboxTitleLabel;
				// TrimEnd drops any trailing dots, so a display string of "1.2." is shown as
				// "1.2".
				versionLabel.Text = Resources.Version + " " + PickerEngine.VersionDisplayString.TrimEnd('.');
				enableTraceCheckBox.Text = Resources.EnableTrace;
			}
			catch (Exception e)
			{
				// Texts assigned before the failure keep their localized values; the rest keep the
				// designer texts.
				MessageBox.Show(e.ToString());

			}

		}
		#endregion

		#region Events

		private void okButton_Click(object sender, EventArgs e)
		{
			try
			{
				Accept();
			}
			catch (Exception ex)
			{
				PickerEngine.Trace(ex, nameof(okButton_Click));
			}
			// Set even when Accept failed, so a modal dialog still closes with OK.
			DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
