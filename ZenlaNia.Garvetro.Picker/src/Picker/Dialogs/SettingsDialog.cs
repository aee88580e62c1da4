/*
 * A settings dialog that copies stored UserSettings values into its check boxes and radio buttons,
 * writes them back when OK is pressed, and replaces the German designer captions with localized
 * resource strings. The constructor builds the controls, OnLoad fills them through
 * InitializeSettings, and okButton_Click runs Accept, which assigns every option and then calls
 * UserSettings.Save. Cancel closes the dialog through its own DialogResult without touching the
 * settings. Link clicks pass whatever browser was assigned through Explorer to
 * IEHelper.OpenUrlInNewTab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SHDocVw;
using ZenlaNia.Garvetro.Picker.Helper;
using ZenlaNia.Garvetro.Picker.Properties;

namespace ZenlaNia.Garvetro.Picker.Dialogs
{
    internal class SettingsDialog : FormBase
    {
        #region Variables

        /// <summary>
        /// Browser handed to IEHelper when a link is opened; it stays null until the Explorer
        /// setter is called.
        /// </summary>
        private WebBrowserClass _explorer;
        /// <summary>
        /// True only while InitializeSettings copies values into the controls; if one of those
        /// copies throws, the catch leaves it true.
        /// </summary>
        private bool _isInit;

        #endregion

        #region Protected Members

        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // When the key-code part of keyData is T and keyData shares any bit with
            // Keys.ControlKey, the hidden trace check box is shown, and returning true stops
            // further handling of the key.
            if ((keyData & Keys.ControlKey) != 0 && (keyData & Keys.KeyCode) == Keys.T)
            {
                enableTraceCheckBox.Visible = true;
                return true;
            }
            return base.ProcessCmdKey(ref m, keyData);
        }

        #endregion

        #region Overrides

        protected override void OnLoad(EventArgs e)
        {
            // Settings are copied before base.OnLoad, so any Load subscribers already see the
            // filled controls.
            InitializeSettings();
            base.OnLoad(e);
        }

        #endregion

        #region Constructors

        internal SettingsDialog()
        {
            Application.EnableVisualStyles();
            
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Write-only; index 0 is the general tab and 1 is the info tab, following the order in
        /// which InitializeComponent adds them.
        /// </summary>
        internal int SelectedTabIndex
        {
            set { tabControl.SelectedIndex = value; }
        }
        
        internal WebBrowserClass Explorer
        {
            set { _explorer = value; }
        }

        #endregion

        #region Methods

        private void Accept()
        {
            try
            {
                // All
                UserSettings.EnableTrace           = enableTraceCheckBox.Checked;
                // Only the "show" radio button is read, because both radio buttons sit in the same
                // group box and exactly one of them is checked.
                UserSettings.PickIsbn              = showGarvetroIconRadioButton.Checked;
                UserSettings.ShowHunterContextMenu = hunterContextMenuCheckBox.Checked;
                UserSettings.ShowHunterHtmlMenu    = hunterHtmlMenuCheckBox.Checked;
                UserSettings.ShowImportMsgBox      = showImportMsgBoxCheckBox.Checked;
                // Save runs only after every option has been assigned; an exception is traced, and
                // the dialog still closes with OK.
                UserSettings.Save();
            }
            catch(Exception ex)
            {
                PickerEngine.Trace(ex);
            }
        }

        private void InitializeSettings()
        {
            try
            {
                _isInit = true;

                // All
                showGarvetroIconRadioButton.Checked       =  UserSettings.PickIsbn;
                // Both radio buttons are set explicitly, so the pair always matches the stored
                // flag, even though the designer leaves both unchecked.
                dontShowGarvetroIconRadioButton.Checked   = !UserSettings.PickIsbn;
                hunterContextMenuCheckBox.Checked       =  UserSettings.ShowHunterContextMenu;
                hunterHtmlMenuCheckBox.Checked          =  UserSettings.ShowHunterHtmlMenu;
                enableTraceCheckBox.Checked             =  UserSettings.EnableTrace;
                // The trace option stays hidden unless tracing is already enabled; otherwise it
                // can only be revealed through ProcessCmdKey.
                enableTraceCheckBox.Visible             =  enableTraceCheckBox.Checked;
                showImportMsgBoxCheckBox.Checked        =  UserSettings.ShowImportMsgBox;

                _isInit = false;
            }
            catch(Exception ex)
            {
                PickerEngine.Trace(ex);
            }
        }

        internal override void Localize()
        {
            try
            {
                Text                                  = Resources.PreferencesDialog_Title;
                
                okButton.Text                         = Resources.OKButton;
                cancelButton.Text                     = Resources.CancelButton;
                
                otherTabPage.Text                     = Resources.PreferencesDialog_TabTitle_Other;
                infoTabPage.Text                      = Resources.PreferencesDialog_TabTitle_Info;

                otherISBNDetectionGroupBox.Text       = Resources.PreferencesDialog_ISBN_Detection_Title;
                showGarvetroIconRadioButton.Text        = Resources.PreferencesDialog_ISBN_Detection_Info;
                dontShowGarvetroIconRadioButton.Text    = Resources.PreferencesDialog_ISBN_Detection_Info_2;
                other1Label.Text                      = Resources.PreferencesDialog_ISBN_Detection_Title_2;

                hunterInfoLabel.Text                  = Resources.Hunter_Settings_Info;
                hunterGroupBox.Text                   = Resources.Hunter_Settings_Title;
                hunterContextMenuCheckBox.Text        = Resources.Hunter_Settings_ContextMenu;
                hunterHtmlMenuCheckBox.Text           = Resources.Hunter_Settings_Http;

                infoCopyrightLabel.Text               = string.Format(Resources.PreferencesDialog_Info_Copyright, PickerEngine.Version);
                infoMailLabel.Text                    = Resources.PreferencesDialog_Info_Mail;
                infoNewsLabel.Text                    = Resources.PreferencesDialog_Info_News;

                showImportMsgBoxCheckBox.Text         = Resources.PreferencesDialog_showImportMsgBoxCheckBox;

                // For English the four option controls move up 10 pixels, so the show-icon button
                // goes from (13,117) to (13,107); each call to Localize moves them again.
                if(ResourceHelper.ActiveCulture.TwoLetterISOLanguageName == "en")
                {
                    showGarvetroIconRadioButton.Location     = new Point(showGarvetroIconRadioButton.Location.X, showGarvetroIconRadioButton.Location.Y - 10);
                    dontShowGarvetroIconRadioButton.Location = new Point(dontShowGarvetroIconRadioButton.Location.X, dontShowGarvetroIconRadioButton.Location.Y - 10);
                    hunterContextMenuCheckBox.Location     = new Point(hunterContextMenuCheckBox.Location.X, hunterContextMenuCheckBox.Location.Y - 10);
                    hunterHtmlMenuCheckBox.Location        = new Point(hunterHtmlMenuCheckBox.Location.X, hunterHtmlMenuCheckBox.Location.Y - 10);
                }

            }
            catch(Exception ex)
            {
                // Localization errors are shown in a message box, whereas the other methods send
                // errors to PickerEngine.Trace.
                MessageBox.Show(ex.ToString());
            }
        }

        #endregion

        #region EventHandler

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                Accept();
            }
            catch(Exception ex)
            {
                PickerEngine.Trace(ex);
            }
            // OK is returned even when Accept fails, because every exception is caught before this
            // point.
            DialogResult = DialogResult.OK;
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            IEHelper.OpenUrlInNewTab(_explorer, "http://www.picker-vendor.example/softlink?linkid=pickersearchplugins");
        }

        private void infoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The target address comes from the label's Tag, not its Text; in InitializeComponent
            // both link labels hold the same address in Tag and Text.
            IEHelper.OpenUrlInNewTab(_explorer, ((LinkLabel) sender).Tag.ToString());
        }

        #endregion

        #region Auto

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private TabControl tabControl;
        private Button cancelButton;
        private Button okButton;
        private TabPage otherTabPage;
        private TabPage infoTabPage;
        private GroupBox otherISBNDetectionGroupBox;
        private Label other1Label;        
        private Label infoCopyrightLabel;
        private LinkLabel info5LinkLabel;
        private Label infoNewsLabel;
        private LinkLabel info4LinkLabel;
        private Label infoMailLabel;
        private GroupBox hunterGroupBox;
        private CheckBox hunterContextMenuCheckBox;
        private Label hunterInfoLabel;
        private CheckBox hunterHtmlMenuCheckBox;
        private CheckBox enableTraceCheckBox;
        private RadioButton dontShowGarvetroIconRadioButton;
        private RadioButton showGarvetroIconRadioButton;
        private CheckBox showImportMsgBoxCheckBox;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The German texts set here are overwritten wherever Localize assigns resource strings;
        /// AutoScaleMode None keeps the fixed 494×444 client layout, which is what the 10-pixel
        /// shift in Localize relies on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof (SettingsDialog));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.otherTabPage = new System.Windows.Forms.TabPage();
            this.showImportMsgBoxCheckBox = new System.Windows.Forms.CheckBox();
            this.hunterGroupBox = new System.Windows.Forms.GroupBox();
            this.hunterHtmlMenuCheckBox = new System.Windows.Forms.CheckBox();
            this.hunterContextMenuCheckBox = new System.Windows.Forms.CheckBox();
            this.hunterInfoLabel = new System.Windows.Forms.Label();
            this.otherISBNDetectionGroupBox = new System.Windows.Forms.GroupBox();
            this.dontShowGarvetroIconRadioButton = new System.Windows.Forms.RadioButton();
            this.showGarvetroIconRadioButton = new System.Windows.Forms.RadioButton();
            this.other1Label = new System.Windows.Forms.Label();
            this.infoTabPage = new System.Windows.Forms.TabPage();
            this.infoCopyrightLabel = new System.Windows.Forms.Label();
            this.info5LinkLabel = new System.Windows.Forms.LinkLabel();
            this.infoNewsLabel = new System.Windows.Forms.Label();
            this.info4LinkLabel = new System.Windows.Forms.LinkLabel();
            this.infoMailLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.enableTraceCheckBox = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.otherTabPage.SuspendLayout();
            this.hunterGroupBox.SuspendLayout();
            this.otherISBNDetectionGroupBox.SuspendLayout();
            this.infoTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.otherTabPage);
            this.tabControl.Controls.Add(this.infoTabPage);
            this.tabControl.Location = new System.Drawing.Point(10, 10);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(472, 394);
            this.tabControl.TabIndex = 0;
            // 
            // otherTabPage
            // 
            this.otherTabPage.Controls.Add(this.showImportMsgBoxCheckBox);
            this.otherTabPage.Controls.Add(this.hunterGroupBox);
            this.otherTabPage.Controls.Add(this.otherISBNDetectionGroupBox);
            this.otherTabPage.Location = new System.Drawing.Point(4, 24);
            this.otherTabPage.Name = "otherTabPage";
            this.otherTabPage.Size = new System.Drawing.Size(464, 366);
            this.otherTabPage.TabIndex = 3;
            this.otherTabPage.Text = "Allgemein";
            this.otherTabPage.UseVisualStyleBackColor = true;
            // 
            // showImportMsgBoxCheckBox
            // 
            this.showImportMsgBoxCheckBox.Location = new System.Drawing.Point(23, 326);
            this.showImportMsgBoxCheckBox.Name = "showImportMsgBoxCheckBox";
            this.showImportMsgBoxCheckBox.Size = new System.Drawing.Size(431, 36);
            this.showImportMsgBoxCheckBox.TabIndex = 3;
            this.showImportMsgBoxCheckBox.Text = "Meldung bei erfolgreichem Import anzeigen.";
            this.showImportMsgBoxCheckBox.UseVisualStyleBackColor = true;
            // 
            // hunterGroupBox
            // 
            this.hunterGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hunterGroupBox.Controls.Add(this.hunterHtmlMenuCheckBox);
            this.hunterGroupBox.Controls.Add(this.hunterContextMenuCheckBox);
            this.hunterGroupBox.Controls.Add(this.hunterInfoLabel);
            this.hunterGroupBox.Location = new System.Drawing.Point(10, 192);
            this.hunterGroupBox.Name = "hunterGroupBox";
            this.hunterGroupBox.Size = new System.Drawing.Size(444, 128);
            this.hunterGroupBox.TabIndex = 2;
            this.hunterGroupBox.TabStop = false;
            this.hunterGroupBox.Text = "Hunter-Einstellungen...";
            // 
            // hunterHtmlMenuCheckBox
            // 
            this.hunterHtmlMenuCheckBox.AutoSize = true;
            this.hunterHtmlMenuCheckBox.Location = new System.Drawing.Point(13, 75);
            this.hunterHtmlMenuCheckBox.Name = "hunterHtmlMenuCheckBox";
            this.hunterHtmlMenuCheckBox.Size = new System.Drawing.Size(268, 17);
            this.hunterHtmlMenuCheckBox.TabIndex = 0;
            this.hunterHtmlMenuCheckBox.Text = "Mit einem blauen Balken als Fußzeile der Weibseite";
            this.hunterHtmlMenuCheckBox.UseVisualStyleBackColor = true;
            // 
            // hunterContextMenuCheckBox
            // 
            this.hunterContextMenuCheckBox.AutoSize = true;
            this.hunterContextMenuCheckBox.Location = new System.Drawing.Point(13, 95);
            this.hunterContextMenuCheckBox.Name = "hunterContextMenuCheckBox";
            this.hunterContextMenuCheckBox.Size = new System.Drawing.Size(135, 17);
            this.hunterContextMenuCheckBox.TabIndex = 1;
            this.hunterContextMenuCheckBox.Text = "Im Picker-Contextmenü";
            this.hunterContextMenuCheckBox.UseVisualStyleBackColor = true;
            // 
            // hunterInfoLabel
            // 
            this.hunterInfoLabel.Location = new System.Drawing.Point(10, 21);
            this.hunterInfoLabel.Name = "hunterInfoLabel";
            this.hunterInfoLabel.Size = new System.Drawing.Size(428, 50);
            this.hunterInfoLabel.TabIndex = 0;
            this.hunterInfoLabel.Tag = "";
            this.hunterInfoLabel.Text = "Garvetro Hunter unterstützen den Picker bei der Erkennung von Suchresultaten auf We" +
    "bseiten. Wählen Sie hier wie der Picker Sie auf die Resultate aufmerksam machen " +
    "soll, die ein Hunter gefunden hat.";
            // 
            // otherISBNDetectionGroupBox
            // 
            this.otherISBNDetectionGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.otherISBNDetectionGroupBox.Controls.Add(this.dontShowGarvetroIconRadioButton);
            this.otherISBNDetectionGroupBox.Controls.Add(this.showGarvetroIconRadioButton);
            this.otherISBNDetectionGroupBox.Controls.Add(this.other1Label);
            this.otherISBNDetectionGroupBox.Location = new System.Drawing.Point(10, 9);
            this.otherISBNDetectionGroupBox.Name = "otherISBNDetectionGroupBox";
            this.otherISBNDetectionGroupBox.Size = new System.Drawing.Size(444, 169);
            this.otherISBNDetectionGroupBox.TabIndex = 0;
            this.otherISBNDetectionGroupBox.TabStop = false;
            this.otherISBNDetectionGroupBox.Text = "ISB-Nummern automatisch erkennen";
            // 
            // dontShowGarvetroIconRadioButton
            // 
            this.dontShowGarvetroIconRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.dontShowGarvetroIconRadioButton.AutoSize = true;
            this.dontShowGarvetroIconRadioButton.Location = new System.Drawing.Point(13, 137);
            this.dontShowGarvetroIconRadioButton.Name = "dontShowGarvetroIconRadioButton";
            this.dontShowGarvetroIconRadioButton.Size = new System.Drawing.Size(85, 17);
            this.dontShowGarvetroIconRadioButton.TabIndex = 1;
            this.dontShowGarvetroIconRadioButton.TabStop = true;
            this.dontShowGarvetroIconRadioButton.Text = "radioButton1";
            this.dontShowGarvetroIconRadioButton.UseVisualStyleBackColor = true;
            // 
            // showGarvetroIconRadioButton
            // 
            this.showGarvetroIconRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.showGarvetroIconRadioButton.AutoSize = true;
            this.showGarvetroIconRadioButton.Location = new System.Drawing.Point(13, 117);
            this.showGarvetroIconRadioButton.Name = "showGarvetroIconRadioButton";
            this.showGarvetroIconRadioButton.Size = new System.Drawing.Size(85, 17);
            this.showGarvetroIconRadioButton.TabIndex = 0;
            this.showGarvetroIconRadioButton.TabStop = true;
            this.showGarvetroIconRadioButton.Text = "radioButton1";
            this.showGarvetroIconRadioButton.UseVisualStyleBackColor = true;
            // 
            // other1Label
            // 
            this.other1Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.other1Label.Location = new System.Drawing.Point(10, 21);
            this.other1Label.Name = "other1Label";
            this.other1Label.Size = new System.Drawing.Size(428, 77);
            this.other1Label.TabIndex = 0;
            this.other1Label.Text = resources.GetString("other1Label.Text");
            // 
            // infoTabPage
            // 
            this.infoTabPage.Controls.Add(this.infoCopyrightLabel);
            this.infoTabPage.Controls.Add(this.info5LinkLabel);
            this.infoTabPage.Controls.Add(this.infoNewsLabel);
            this.infoTabPage.Controls.Add(this.info4LinkLabel);
            this.infoTabPage.Controls.Add(this.infoMailLabel);
            this.infoTabPage.Location = new System.Drawing.Point(4, 24);
            this.infoTabPage.Name = "infoTabPage";
            this.infoTabPage.Size = new System.Drawing.Size(464, 366);
            this.infoTabPage.TabIndex = 4;
            this.infoTabPage.Text = "Info";
            this.infoTabPage.UseVisualStyleBackColor = true;
            // 
            // infoCopyrightLabel
            // 
            this.infoCopyrightLabel.Location = new System.Drawing.Point(10, 11);
            this.infoCopyrightLabel.Name = "infoCopyrightLabel";
            this.infoCopyrightLabel.Size = new System.Drawing.Size(451, 51);
            this.infoCopyrightLabel.TabIndex = 26;
            this.infoCopyrightLabel.Text = "Garvetro Picker 2008.11.26 für Internet Explorer ist ein Zusatzprogramm zur Softwar" +
    "e";
            // 
            // info5LinkLabel
            // 
            this.info5LinkLabel.AutoSize = true;
            this.info5LinkLabel.Location = new System.Drawing.Point(10, 182);
            this.info5LinkLabel.Name = "info5LinkLabel";
            this.info5LinkLabel.Size = new System.Drawing.Size(159, 15);
            this.info5LinkLabel.TabIndex = 25;
            this.info5LinkLabel.TabStop = true;
            this.info5LinkLabel.Tag = "http://www.picker-vendor.example/news";
            this.info5LinkLabel.Text = "http://www.picker-vendor.example/news";
            this.info5LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.infoLinkLabel_LinkClicked);
            // 
            // infoNewsLabel
            // 
            this.infoNewsLabel.Location = new System.Drawing.Point(10, 128);
            this.infoNewsLabel.Name = "infoNewsLabel";
            this.infoNewsLabel.Size = new System.Drawing.Size(451, 54);
            this.infoNewsLabel.TabIndex = 23;
            this.infoNewsLabel.Text = "Möchten Sie über die Entwicklung von Garvetro und Garvetro Picker auf dem Laufenden b" +
    "leiben?";
            // 
            // info4LinkLabel
            // 
            this.info4LinkLabel.AutoSize = true;
            this.info4LinkLabel.Location = new System.Drawing.Point(10, 107);
            this.info4LinkLabel.Name = "info4LinkLabel";
            this.info4LinkLabel.Size = new System.Drawing.Size(180, 15);
            this.info4LinkLabel.TabIndex = 22;
            this.info4LinkLabel.TabStop = true;
            this.info4LinkLabel.Tag = "http://www.picker-vendor.example/feedback";
            this.info4LinkLabel.Text = "http://www.picker-vendor.example/feedback";
            this.info4LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.infoLinkLabel_LinkClicked);
            // 
            // infoMailLabel
            // 
            this.infoMailLabel.Location = new System.Drawing.Point(10, 75);
            this.infoMailLabel.Name = "infoMailLabel";
            this.infoMailLabel.Size = new System.Drawing.Size(428, 29);
            this.infoMailLabel.TabIndex = 21;
            this.infoMailLabel.Text = "Haben Sie Fragen zu Garvetro oder Garvetro Picker oder Verbesserungsvorschläge? Schre" +
    "iben Sie uns!";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(397, 410);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(85, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Abbrechen";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(306, 410);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(85, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // enableTraceCheckBox
            // 
            this.enableTraceCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.enableTraceCheckBox.AutoSize = true;
            this.enableTraceCheckBox.Location = new System.Drawing.Point(14, 413);
            this.enableTraceCheckBox.Name = "enableTraceCheckBox";
            this.enableTraceCheckBox.Size = new System.Drawing.Size(176, 19);
            this.enableTraceCheckBox.TabIndex = 3;
            this.enableTraceCheckBox.Text = "Ablaufverfolgung aktivieren.";
            this.enableTraceCheckBox.UseVisualStyleBackColor = true;
            this.enableTraceCheckBox.Visible = false;
            // 
            // SettingsDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(494, 444);
            this.Controls.Add(this.enableTraceCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.tabControl);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Einstellungen";
            this.tabControl.ResumeLayout(false);
            this.otherTabPage.ResumeLayout(false);
            this.hunterGroupBox.ResumeLayout(false);
            this.hunterGroupBox.PerformLayout();
            this.otherISBNDetectionGroupBox.ResumeLayout(false);
            this.otherISBNDetectionGroupBox.PerformLayout();
            this.infoTabPage.ResumeLayout(false);
            this.infoTabPage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
