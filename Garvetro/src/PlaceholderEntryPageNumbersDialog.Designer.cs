namespace ZenlaNia.Garvetro.Shell
{
    partial class PlaceholderEntryPageNumbersDialog
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.arabicRadioButton = new ZenlaNia.Controls.RadioButton();
            this.romanUpperCaseRadioButton = new ZenlaNia.Controls.RadioButton();
            this.cancelledButton = new ZenlaNia.Controls.Button();
            this.okButton = new ZenlaNia.Controls.Button();
            this.romanLowerCaseRadioButton = new ZenlaNia.Controls.RadioButton();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.pageRangeLabel = new ZenlaNia.Controls.Label();
            this.pageRangeEditor = new ZenlaNia.Controls.TextEditor();
            this.numberingTypeGroupBox = new ZenlaNia.Controls.GroupBox();
            this.columnRadioButton = new ZenlaNia.Controls.RadioButton();
            this.otherRadioButton = new ZenlaNia.Controls.RadioButton();
            this.paragraphRadioButton = new ZenlaNia.Controls.RadioButton();
            this.marginRadioButton = new ZenlaNia.Controls.RadioButton();
            this.pageRadioButton = new ZenlaNia.Controls.RadioButton();
            this.numeralSystemGroupBox = new ZenlaNia.Controls.GroupBox();
            this.contentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numberingTypeGroupBox)).BeginInit();
            this.numberingTypeGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numeralSystemGroupBox)).BeginInit();
            this.numeralSystemGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // arabicRadioButton
            // 
            this.arabicRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.arabicRadioButton.Checked = true;
            this.arabicRadioButton.Location = new System.Drawing.Point(10, 20);
            this.arabicRadioButton.Name = "arabicRadioButton";
            this.arabicRadioButton.Size = new System.Drawing.Size(268, 24);
            this.arabicRadioButton.TabIndex = 0;
            this.arabicRadioButton.TabStop = true;
            this.arabicRadioButton.Text = "Arabische Zahlen";
            this.arabicRadioButton.CheckedChanged += new System.EventHandler(this.arabicRadioButton_CheckedChanged);
            this.arabicRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // romanUpperCaseRadioButton
            // 
            this.romanUpperCaseRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.romanUpperCaseRadioButton.Location = new System.Drawing.Point(10, 40);
            this.romanUpperCaseRadioButton.Name = "romanUpperCaseRadioButton";
            this.romanUpperCaseRadioButton.Size = new System.Drawing.Size(268, 24);
            this.romanUpperCaseRadioButton.TabIndex = 1;
            this.romanUpperCaseRadioButton.Text = "Römische Großbuchstaben (/pageromanuc)";
            this.romanUpperCaseRadioButton.CheckedChanged += new System.EventHandler(this.romanUpperCaseRadioButton_CheckedChanged);
            this.romanUpperCaseRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // cancelledButton
            // 
            this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelledButton.Location = new System.Drawing.Point(195, 292);
            this.cancelledButton.Name = "cancelledButton";
            this.cancelledButton.Size = new System.Drawing.Size(85, 23);
            this.cancelledButton.TabIndex = 5;
            this.cancelledButton.Text = "Abbrechen";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(104, 292);
            this.okButton.Margin = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(85, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            // 
            // romanLowerCaseRadioButton
            // 
            this.romanLowerCaseRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.romanLowerCaseRadioButton.Location = new System.Drawing.Point(10, 60);
            this.romanLowerCaseRadioButton.Name = "romanLowerCaseRadioButton";
            this.romanLowerCaseRadioButton.Size = new System.Drawing.Size(268, 24);
            this.romanLowerCaseRadioButton.TabIndex = 2;
            this.romanLowerCaseRadioButton.Text = "Römische Kleinbuchstaben (/pageroman)";
            this.romanLowerCaseRadioButton.CheckedChanged += new System.EventHandler(this.romanLowerCaseRadioButton_CheckedChanged);
            this.romanLowerCaseRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // contentPanel
            // 
            this.contentPanel.Controls.Add(this.pageRangeLabel);
            this.contentPanel.Controls.Add(this.pageRangeEditor);
            this.contentPanel.Controls.Add(this.numberingTypeGroupBox);
            this.contentPanel.Controls.Add(this.numeralSystemGroupBox);
            this.contentPanel.Controls.Add(this.cancelledButton);
            this.contentPanel.Controls.Add(this.okButton);
            this.contentPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel.Location = new System.Drawing.Point(20, 20);
            this.contentPanel.Margin = new System.Windows.Forms.Padding(0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(280, 315);
            this.contentPanel.TabIndex = 0;
            // 
            // pageRangeLabel
            // 
            this.pageRangeLabel.Location = new System.Drawing.Point(0, 3);
            this.pageRangeLabel.Name = "pageRangeLabel";
            this.pageRangeLabel.Size = new System.Drawing.Size(86, 15);
            this.pageRangeLabel.TabIndex = 0;
            this.pageRangeLabel.Text = "Seiten von–bis:";
            // 
            // pageRangeEditor
            // 
            this.pageRangeEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageRangeEditor.Location = new System.Drawing.Point(108, 0);
            this.pageRangeEditor.Name = "pageRangeEditor";
            this.pageRangeEditor.Size = new System.Drawing.Size(172, 21);
            this.pageRangeEditor.TabIndex = 1;
            this.pageRangeEditor.TextChanged += new System.EventHandler(this.pageRangeEditor_TextChanged);
            // 
            // numberingTypeGroupBox
            // 
            this.numberingTypeGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numberingTypeGroupBox.Controls.Add(this.columnRadioButton);
            this.numberingTypeGroupBox.Controls.Add(this.otherRadioButton);
            this.numberingTypeGroupBox.Controls.Add(this.paragraphRadioButton);
            this.numberingTypeGroupBox.Controls.Add(this.marginRadioButton);
            this.numberingTypeGroupBox.Controls.Add(this.pageRadioButton);
            this.numberingTypeGroupBox.Location = new System.Drawing.Point(0, 40);
            this.numberingTypeGroupBox.Margin = new System.Windows.Forms.Padding(0);
            this.numberingTypeGroupBox.Name = "numberingTypeGroupBox";
            this.numberingTypeGroupBox.Size = new System.Drawing.Size(280, 130);
            this.numberingTypeGroupBox.TabIndex = 2;
            this.numberingTypeGroupBox.Text = "Typ";
            // 
            // columnRadioButton
            // 
            this.columnRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.columnRadioButton.Location = new System.Drawing.Point(10, 80);
            this.columnRadioButton.Name = "columnRadioButton";
            this.columnRadioButton.Size = new System.Drawing.Size(267, 24);
            this.columnRadioButton.TabIndex = 3;
            this.columnRadioButton.Text = "Spalten (/pagecol)";
            this.columnRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // otherRadioButton
            // 
            this.otherRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.otherRadioButton.Location = new System.Drawing.Point(10, 100);
            this.otherRadioButton.Name = "otherRadioButton";
            this.otherRadioButton.Size = new System.Drawing.Size(267, 24);
            this.otherRadioButton.TabIndex = 4;
            this.otherRadioButton.Text = "Andere (/pageother)";
            this.otherRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // paragraphRadioButton
            // 
            this.paragraphRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.paragraphRadioButton.Location = new System.Drawing.Point(10, 60);
            this.paragraphRadioButton.Name = "paragraphRadioButton";
            this.paragraphRadioButton.Size = new System.Drawing.Size(267, 24);
            this.paragraphRadioButton.TabIndex = 2;
            this.paragraphRadioButton.Text = "Paragraphen (/page§)";
            this.paragraphRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // marginRadioButton
            // 
            this.marginRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.marginRadioButton.Location = new System.Drawing.Point(10, 40);
            this.marginRadioButton.Name = "marginRadioButton";
            this.marginRadioButton.Size = new System.Drawing.Size(267, 24);
            this.marginRadioButton.TabIndex = 1;
            this.marginRadioButton.Text = "Randnummern (/pagemargin)";
            this.marginRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // pageRadioButton
            // 
            this.pageRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageRadioButton.Checked = true;
            this.pageRadioButton.Location = new System.Drawing.Point(10, 20);
            this.pageRadioButton.Name = "pageRadioButton";
            this.pageRadioButton.Size = new System.Drawing.Size(267, 24);
            this.pageRadioButton.TabIndex = 0;
            this.pageRadioButton.TabStop = true;
            this.pageRadioButton.Text = "Seiten";
            this.pageRadioButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radioButton_MouseDown);
            // 
            // numeralSystemGroupBox
            // 
            this.numeralSystemGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numeralSystemGroupBox.Controls.Add(this.romanUpperCaseRadioButton);
            this.numeralSystemGroupBox.Controls.Add(this.romanLowerCaseRadioButton);
            this.numeralSystemGroupBox.Controls.Add(this.arabicRadioButton);
            this.numeralSystemGroupBox.Location = new System.Drawing.Point(0, 185);
            this.numeralSystemGroupBox.Margin = new System.Windows.Forms.Padding(0);
            this.numeralSystemGroupBox.Name = "numeralSystemGroupBox";
            this.numeralSystemGroupBox.Size = new System.Drawing.Size(280, 90);
            this.numeralSystemGroupBox.TabIndex = 3;
            this.numeralSystemGroupBox.Text = "Zahlenformat";
            // 
            // PlaceholderEntryPageNumbersDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelledButton;
            this.ClientSize = new System.Drawing.Size(320, 345);
            this.Controls.Add(this.contentPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlaceholderEntryPageNumbersDialog";
            this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Seitenzahlen";
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numberingTypeGroupBox)).EndInit();
            this.numberingTypeGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numeralSystemGroupBox)).EndInit();
            this.numeralSystemGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ZenlaNia.Controls.Button cancelledButton;
        private ZenlaNia.Controls.Button okButton;
        private ZenlaNia.Controls.RadioButton arabicRadioButton;
        private ZenlaNia.Controls.RadioButton romanUpperCaseRadioButton;
        private ZenlaNia.Controls.RadioButton romanLowerCaseRadioButton;
        private System.Windows.Forms.Panel contentPanel;
        private ZenlaNia.Controls.GroupBox numberingTypeGroupBox;
        private ZenlaNia.Controls.RadioButton pageRadioButton;
        private ZenlaNia.Controls.GroupBox numeralSystemGroupBox;
        private ZenlaNia.Controls.RadioButton otherRadioButton;
        private ZenlaNia.Controls.RadioButton paragraphRadioButton;
        private ZenlaNia.Controls.RadioButton marginRadioButton;
        private ZenlaNia.Controls.RadioButton columnRadioButton;
        private ZenlaNia.Controls.Label pageRangeLabel;
        private ZenlaNia.Controls.TextEditor pageRangeEditor;
    }
}
