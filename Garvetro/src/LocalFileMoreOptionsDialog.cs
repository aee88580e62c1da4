using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Shell.Properties;
using ZenlaNia.Controls;
using ZenlaNia.Resources;
using Label = ZenlaNia.Controls.Label;
using Button = ZenlaNia.Controls.Button;
using CheckBox = ZenlaNia.Controls.CheckBox;
using GroupBox = ZenlaNia.Controls.GroupBox;

namespace ZenlaNia.Garvetro.Shell
{
    public class LocalFileMoreOptionsDialog : ProjectShellForm
    {

        private Button okButton;
        private Button cancelledButton;
        private ToolbarsManager toolbarsManager;
        private IContainer components;
        private Label notesLabel;
        internal TextEditor notesEditor;
        private GroupBox defaultGroupBox;
        private TextEditor attachmentActionEditor;
        private Label attachmentActionLabel;
        private CheckBox renameCheckBox;
        private Button saveAsDefaultButton;

        protected override void OnLoad(EventArgs e)
        {
            attachmentActionEditor.SetListItemsFromEnum(typeof(AttachmentAction), false, new Enum[0]);
            attachmentActionEditor.SelectedItem = Program.Settings.ElectronicLocations.AttachmentAction;
            this.renameCheckBox.Checked = Program.Settings.ElectronicLocations.RenameWithGarvetroShortTitle;

            base.OnLoad(e);
        }

        public LocalFileMoreOptionsDialog(ProjectShellForm dialogOwner):base(dialogOwner)
        {
            this.InitializeComponent();
        }

        public override void Localize()
        {
            LocalizationSupport.LocalizeControls(this, this.defaultGroupBox, this.attachmentActionLabel, this.saveAsDefaultButton, this.cancelledButton, this.okButton);
            this.renameCheckBox.Text = ControlTexts.FileDialog_renameCheckBox;
            this.notesLabel.Text = ControlTexts.LocalFileMoreOptionsDialog_notesLabel;

            base.Localize();
        }
        private void Reset()
        {

        }

        private void attachmentActionEditor_AutoCompleted(object sender, EventArgs e)
        {
            AttachmentAction action = (AttachmentAction)attachmentActionEditor.SelectedItem;
            if (action == AttachmentAction.Copy)
            {
                renameCheckBox.Checked = false;
                renameCheckBox.Enabled = false;
            }
            else
            {
                renameCheckBox.Enabled = true;
            }
        }

        private void saveAsDefaultButton_Click(object sender, EventArgs e)
        {
            Program.Settings.ElectronicLocations.AttachmentAction = (AttachmentAction)attachmentActionEditor.SelectedItem;
            Program.Settings.ElectronicLocations.RenameWithGarvetroShortTitle = renameCheckBox.Checked;
            MessageBox.Show(this, ZenlaNia.Resources.Strings.SettingsSavedSuccessfully, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);  
            Close();
        }

        [System.CodeDom.Compiler.GeneratedCode("Windows Forms Designer", "2010")]
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Appearance defaultableAppearance = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.UltraToolbar standardToolBar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("TransformerToolbar");
			Infragistics.Win.UltraWinToolbars.ButtonTool addLanguageButtonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("AddLanguage");
			Infragistics.Win.UltraWinToolbars.ButtonTool addLanguageButtonTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("AddLanguage");
			Infragistics.Win.Appearance translateDocumentAppearance = new Infragistics.Win.Appearance();
			this.okButton = new ZenlaNia.Controls.Button();
			this.cancelledButton = new ZenlaNia.Controls.Button();
			this.toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this.notesEditor = new ZenlaNia.Controls.TextEditor();
			this.notesLabel = new ZenlaNia.Controls.Label();
			this.defaultGroupBox = new ZenlaNia.Controls.GroupBox();
			this.renameCheckBox = new ZenlaNia.Controls.CheckBox();
			this.attachmentActionEditor = new ZenlaNia.Controls.TextEditor();
			this.attachmentActionLabel = new ZenlaNia.Controls.Label();
			this.saveAsDefaultButton = new ZenlaNia.Controls.Button();
			((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.defaultGroupBox)).BeginInit();
			this.defaultGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(326, 101);
			this.okButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(85, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			// 
			// cancelledButton
			// 
			this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelledButton.Location = new System.Drawing.Point(417, 101);
			this.cancelledButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.cancelledButton.Name = "cancelledButton";
			this.cancelledButton.Size = new System.Drawing.Size(85, 23);
			this.cancelledButton.TabIndex = 3;
			this.cancelledButton.Text = "Abbrechen";
			// 
			// toolbarsManager
			// 
			this.toolbarsManager.DesignerFlags = 1;
			this.toolbarsManager.InheritColorScheme = false;
			defaultableAppearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(237)))), ((int)(((byte)(237)))));
			this.toolbarsManager.MenuSettings.IconAreaAppearance = defaultableAppearance;
			this.toolbarsManager.ShowFullMenusDelay = 500;
			standardToolBar.DockedColumn = 0;
			standardToolBar.DockedRow = 0;
			addLanguageButtonTool1.InstanceProps.IsFirstInGroup = true;
			standardToolBar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            addLanguageButtonTool1});
			standardToolBar.Text = "Standard";
			this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            standardToolBar});
			translateDocumentAppearance.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Add;
			addLanguageButtonTool.SharedPropsInternal.AppearancesSmall.Appearance = translateDocumentAppearance;
			addLanguageButtonTool.SharedPropsInternal.Caption = "AddLanguage";
			addLanguageButtonTool.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
			this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            addLanguageButtonTool});
			// 
			// notesEditor
			// 
			this.notesEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.notesEditor.Location = new System.Drawing.Point(20, 40);
			this.notesEditor.Multiline = true;
			this.notesEditor.Name = "notesEditor";
			this.notesEditor.Size = new System.Drawing.Size(482, 51);
            this.notesEditor.TabIndex = 1;
			// 
			// notesLabel
			// 
			this.notesLabel.Location = new System.Drawing.Point(20, 20);
			this.notesLabel.Name = "notesLabel";
			this.notesLabel.Size = new System.Drawing.Size(334, 15);
			this.notesLabel.TabIndex = 0;
			this.notesLabel.Text = "Sie können eine Notiz eingeben, die in Garvetro gespeichert wird:";
			// 
			// defaultGroupBox
			// 
			this.defaultGroupBox.Controls.Add(this.renameCheckBox);
			this.defaultGroupBox.Controls.Add(this.attachmentActionEditor);
			this.defaultGroupBox.Controls.Add(this.attachmentActionLabel);
			this.defaultGroupBox.Controls.Add(this.saveAsDefaultButton);
			this.defaultGroupBox.Location = new System.Drawing.Point(20, 162);
			this.defaultGroupBox.Name = "defaultGroupBox";
			this.defaultGroupBox.Size = new System.Drawing.Size(482, 125);
			this.defaultGroupBox.TabIndex = 4;
			this.defaultGroupBox.Text = "Standard";
			// 
			// renameCheckBox
			// 
			this.renameCheckBox.AutoSize = true;
			this.renameCheckBox.Location = new System.Drawing.Point(80, 55);
			this.renameCheckBox.Name = "renameCheckBox";
			this.renameCheckBox.Size = new System.Drawing.Size(249, 19);
			this.renameCheckBox.TabIndex = 2;
			this.renameCheckBox.Text = "Garvetro-Kurztitel als Dateinamen verwenden";
			this.renameCheckBox.UseVisualStyleBackColor = true;
			// 
			// attachmentActionEditor
			// 
			this.attachmentActionEditor.AllowCut = false;
			this.attachmentActionEditor.AllowPaste = false;
			this.attachmentActionEditor.AllowUndo = false;
			this.attachmentActionEditor.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.attachmentActionEditor.DropDownStyle = ZenlaNia.Controls.DropDownStyle.DropDownList;
			this.attachmentActionEditor.Location = new System.Drawing.Point(80, 23);
			this.attachmentActionEditor.Name = "attachmentActionEditor";
			this.attachmentActionEditor.ReadOnly = true;
			this.attachmentActionEditor.SelectionMode = ZenlaNia.Controls.SelectionMode.One;
			this.attachmentActionEditor.Size = new System.Drawing.Size(249, 21);
			this.attachmentActionEditor.TabIndex = 1;
			this.attachmentActionEditor.AutoCompleted += new System.EventHandler(this.attachmentActionEditor_AutoCompleted);
			// 
			// attachmentActionLabel
			// 
			this.attachmentActionLabel.Location = new System.Drawing.Point(10, 25);
			this.attachmentActionLabel.Name = "attachmentActionLabel";
			this.attachmentActionLabel.Size = new System.Drawing.Size(45, 15);
			this.attachmentActionLabel.TabIndex = 0;
			this.attachmentActionLabel.Text = "Aktion:";
			// 
			// saveAsDefaultButton
			// 
			this.saveAsDefaultButton.Location = new System.Drawing.Point(80, 85);
			this.saveAsDefaultButton.Margin = new System.Windows.Forms.Padding(6, 10, 0, 0);
			this.saveAsDefaultButton.Name = "saveAsDefaultButton";
			this.saveAsDefaultButton.Size = new System.Drawing.Size(249, 23);
			this.saveAsDefaultButton.TabIndex = 3;
			this.saveAsDefaultButton.Text = "Als Standardeinstellung speichern";
			this.saveAsDefaultButton.Click += new System.EventHandler(this.saveAsDefaultButton_Click);
			// 
			// LocalFileMoreOptionsDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelledButton;
			this.ClientSize = new System.Drawing.Size(522, 300);
			this.ControlBox = false;
			this.Controls.Add(this.defaultGroupBox);
			this.Controls.Add(this.notesLabel);
			this.Controls.Add(this.notesEditor);
			this.Controls.Add(this.cancelledButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LocalFileMoreOptionsDialog";
			this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Weitere Optionen";
			((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.defaultGroupBox)).EndInit();
			this.defaultGroupBox.ResumeLayout(false);
			this.defaultGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

    }
}
