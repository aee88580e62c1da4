using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	public class AcceptImportDialog : ProjectShellForm
	{
		#region Constructors

		public AcceptImportDialog(ImportForm dialogOwner, bool hasKeywords, bool hasLocations) : base(dialogOwner)
		{
			InitializeComponent();
			_hasKeywords = hasKeywords;
			_hasLocations = hasLocations;
			_importForm = dialogOwner;
		}

		#endregion Constructors

		#region Fields

		// If any data are available which can be downloaded, then we show the corresponding check boxes.
		// Otherwise we hide them.
		private bool _hasKeywords;
		private bool _hasLocations;
		private ImportForm _importForm;

		private ZenlaNia.Controls.Button okButton;
		private ZenlaNia.Controls.Button cancelledButton;
		private System.Windows.Forms.Panel contentPanel;
		private ZenlaNia.Controls.RadioButton allRadioButton;
		private ZenlaNia.Controls.RadioButton selectedRadioButton;
		private ZenlaNia.Controls.CheckBox locationsCheckBox;
		private ZenlaNia.Controls.CheckBox keywordsCheckBox;
		private ZenlaNia.Controls.Label referencesLabel;
		private ZenlaNia.Controls.Label additionalDataLabel;
		private System.Windows.Forms.Panel additionalDataPanel;
		private System.Windows.Forms.Panel referencesPanel;

		#endregion Fields

		#region Properties

		internal List<Reference> References => selectedRadioButton.Checked ? _importForm.GetCheckedReferences() : _importForm.GetImportedReferences();

		public bool RemoveLocations => _hasLocations && (locationsCheckBox.Checked == false);

		public bool RemoveKeywords => _hasKeywords && (keywordsCheckBox.Checked == false);

		#endregion Properties

		#region Methods

		protected override void OnLoad(EventArgs e)
		{
			var heightChange = 0;
			var referencesChecked = _importForm.GetCheckedReferences();
			var allReferences = _importForm.GetImportedReferences();
			// If the user hasn't checked any reference, or has checked all of them, there is no choice to make.
			if (referencesChecked.Any() == false || allReferences.Count == referencesChecked.Count)
			{
				// Move the additional data panel to the top and hide the reference panel
				referencesPanel.Visible = false;
				heightChange = additionalDataPanel.Top;

				additionalDataPanel.Top = 0;
			}
			else
			{
				// Select the second option if any references are checked
				selectedRadioButton.Checked = true;
			}

			if (_hasKeywords || _hasLocations)
			{
				// Get user defaults
				keywordsCheckBox.Checked = Program.Engine.Settings.DataExchange.DownloadKeywords;
				locationsCheckBox.Checked = Program.Engine.Settings.DataExchange.DownloadLocations;

				// Get the difference between the location and keyword check boxes and move the
				// location checkbox up in order to leave an empty space below if one of these
				// check boxes is hidden, and resize the panel accordingly.
				if (_hasKeywords == false)
				{
					keywordsCheckBox.Visible = false;
					var difference = locationsCheckBox.Top - keywordsCheckBox.Top;
					locationsCheckBox.Top = keywordsCheckBox.Top;
					additionalDataPanel.Height = additionalDataPanel.Height - difference;
					heightChange += difference;
				}

				// Calculate the difference and hide the location check box as well.
				if (_hasLocations == false)
				{
					locationsCheckBox.Visible = false;
					heightChange += additionalDataPanel.Height - locationsCheckBox.Top;
					additionalDataPanel.Height = locationsCheckBox.Top;
				}
			}
			else
			{
				additionalDataPanel.Visible = false;
				heightChange += additionalDataPanel.Height;
			}

			ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height - heightChange);

			base.OnLoad(e);
		}

		public override void Localize()
		{
			LocalizationSupport.LocalizeControls(this, keywordsCheckBox, locationsCheckBox, referencesLabel, okButton, cancelledButton);
			var referencesChecked = _importForm.GetCheckedReferences();
			var allReferences = _importForm.GetImportedReferences();

			additionalDataLabel.Text = ControlTexts.AcceptImportDialog_additionalDataTextEditor;
			allRadioButton.Text = ControlTexts.AcceptImportDialog_ImportSelectionAll_Smart.FormatSmart(allReferences.Count());
			selectedRadioButton.Text = ControlTexts.AcceptImportDialog_ImportSelectionChecked_Smart.FormatSmart(referencesChecked.Count());

			// Title
			Text = ProductName;

			base.Localize();
		}

		[System.CodeDom.Compiler.GeneratedCode("Windows Forms Designer", "2010")]
		private void InitializeComponent()
		{
			this.okButton = new ZenlaNia.Controls.Button();
			this.cancelledButton = new ZenlaNia.Controls.Button();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.additionalDataPanel = new System.Windows.Forms.Panel();
			this.additionalDataLabel = new ZenlaNia.Controls.Label();
			this.keywordsCheckBox = new ZenlaNia.Controls.CheckBox();
			this.locationsCheckBox = new ZenlaNia.Controls.CheckBox();
			this.referencesPanel = new System.Windows.Forms.Panel();
			this.referencesLabel = new ZenlaNia.Controls.Label();
			this.selectedRadioButton = new ZenlaNia.Controls.RadioButton();
			this.allRadioButton = new ZenlaNia.Controls.RadioButton();
			this.contentPanel.SuspendLayout();
			this.additionalDataPanel.SuspendLayout();
			this.referencesPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(187, 203);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(85, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			// 
			// cancelledButton
			// 
			this.cancelledButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelledButton.Location = new System.Drawing.Point(278, 203);
			this.cancelledButton.Name = "cancelledButton";
			this.cancelledButton.Size = new System.Drawing.Size(85, 23);
			this.cancelledButton.TabIndex = 3;
			this.cancelledButton.Text = "Abbrechen";
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.additionalDataPanel);
			this.contentPanel.Controls.Add(this.referencesPanel);
			this.contentPanel.Controls.Add(this.okButton);
			this.contentPanel.Controls.Add(this.cancelledButton);
			this.contentPanel.Cursor = System.Windows.Forms.Cursors.Default;
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.Location = new System.Drawing.Point(20, 20);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(363, 226);
			this.contentPanel.TabIndex = 0;
			// 
			// additionalDataPanel
			// 
			this.additionalDataPanel.Controls.Add(this.additionalDataLabel);
			this.additionalDataPanel.Controls.Add(this.keywordsCheckBox);
			this.additionalDataPanel.Controls.Add(this.locationsCheckBox);
			this.additionalDataPanel.Location = new System.Drawing.Point(0, 100);
			this.additionalDataPanel.Name = "additionalDataPanel";
			this.additionalDataPanel.Size = new System.Drawing.Size(363, 100);
			this.additionalDataPanel.TabIndex = 1;
			// 
			// additionalDataLabel
			// 
			this.additionalDataLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.additionalDataLabel.AutoSize = false;
			this.additionalDataLabel.Location = new System.Drawing.Point(-3, -1);
			this.additionalDataLabel.Name = "additionalDataLabel";
			this.additionalDataLabel.Size = new System.Drawing.Size(366, 47);
			this.additionalDataLabel.Style = ZenlaNia.Controls.LabelStyle.Caption;
			this.additionalDataLabel.TabIndex = 0;
			this.additionalDataLabel.Text = "Welche Daten möchten Sie zusätzlich zu den Titelangaben importieren?";
			// 
			// keywordsCheckBox
			// 
			this.keywordsCheckBox.AutoSize = true;
			this.keywordsCheckBox.Location = new System.Drawing.Point(0, 53);
			this.keywordsCheckBox.Name = "keywordsCheckBox";
			this.keywordsCheckBox.Size = new System.Drawing.Size(95, 19);
			this.keywordsCheckBox.TabIndex = 1;
			this.keywordsCheckBox.Text = "Schlagwörter";
			this.keywordsCheckBox.UseVisualStyleBackColor = true;
			// 
			// locationsCheckBox
			// 
			this.locationsCheckBox.AutoSize = true;
			this.locationsCheckBox.Location = new System.Drawing.Point(0, 78);
			this.locationsCheckBox.Name = "locationsCheckBox";
			this.locationsCheckBox.Size = new System.Drawing.Size(77, 19);
			this.locationsCheckBox.TabIndex = 2;
			this.locationsCheckBox.Text = "Standorte";
			this.locationsCheckBox.UseVisualStyleBackColor = true;
			// 
			// referencesPanel
			// 
			this.referencesPanel.Controls.Add(this.referencesLabel);
			this.referencesPanel.Controls.Add(this.selectedRadioButton);
			this.referencesPanel.Controls.Add(this.allRadioButton);
			this.referencesPanel.Location = new System.Drawing.Point(0, 0);
			this.referencesPanel.Name = "referencesPanel";
			this.referencesPanel.Size = new System.Drawing.Size(363, 84);
			this.referencesPanel.TabIndex = 0;
			// 
			// referencesLabel
			// 
			this.referencesLabel.Location = new System.Drawing.Point(-3, 0);
			this.referencesLabel.Name = "referencesLabel";
			this.referencesLabel.Size = new System.Drawing.Size(277, 21);
			this.referencesLabel.Style = ZenlaNia.Controls.LabelStyle.Caption;
			this.referencesLabel.TabIndex = 0;
			this.referencesLabel.Text = "Welche Titel möchten Sie importieren?";
			// 
			// selectedRadioButton
			// 
			this.selectedRadioButton.AutoSize = true;
			this.selectedRadioButton.Location = new System.Drawing.Point(0, 30);
			this.selectedRadioButton.Name = "selectedRadioButton";
			this.selectedRadioButton.Size = new System.Drawing.Size(150, 19);
			this.selectedRadioButton.TabIndex = 1;
			this.selectedRadioButton.TabStop = true;
			this.selectedRadioButton.Text = "Die x angekreuzten Titel";
			this.selectedRadioButton.UseVisualStyleBackColor = true;
			// 
			// allRadioButton
			// 
			this.allRadioButton.AutoSize = true;
			this.allRadioButton.Location = new System.Drawing.Point(0, 55);
			this.allRadioButton.Name = "allRadioButton";
			this.allRadioButton.Size = new System.Drawing.Size(79, 19);
			this.allRadioButton.TabIndex = 2;
			this.allRadioButton.TabStop = true;
			this.allRadioButton.Text = "Alle x Titel";
			this.allRadioButton.UseVisualStyleBackColor = true;
			// 
			// AcceptImportDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelledButton;
			this.ClientSize = new System.Drawing.Size(403, 256);
			this.Controls.Add(this.contentPanel);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AcceptImportDialog";
			this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Garvetro";
			this.contentPanel.ResumeLayout(false);
			this.additionalDataPanel.ResumeLayout(false);
			this.additionalDataPanel.PerformLayout();
			this.referencesPanel.ResumeLayout(false);
			this.referencesPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion Methods
	}
}
