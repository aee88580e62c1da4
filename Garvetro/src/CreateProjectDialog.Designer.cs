using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ZenlaNia.Garvetro.Shell.Controls.Help;

namespace ZenlaNia.Garvetro.Shell
{
	partial class CreateProjectDialog 
	{
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl createProjectTabPage;
		private ZenlaNia.Controls.TextEditor projectNameEditor;
		private ZenlaNia.Controls.CheckBox openAfterSavingCheckBox;
		private ZenlaNia.Controls.Label nameLabel;
		private ZenlaNia.Controls.Label folderLabel;
		private ZenlaNia.Controls.Button browseButton;
		private ZenlaNia.Controls.TextEditor folderEditor;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl progressTabPage;
		private ZenlaNia.Controls.Label progressDetailsLabel;
		private ZenlaNia.Controls.Label cancelBackgroundWorkerLabel;
		private ZenlaNia.Controls.Label progressDetailsTitleLabel;
		private System.Windows.Forms.ProgressBar detailsProgressBar;
		private System.Windows.Forms.ProgressBar mainProgressBar;
		private ZenlaNia.Controls.Button okButton;
		private ZenlaNia.Controls.Button cancelledButton;
		private System.Windows.Forms.Panel paddingPanel;
		private System.Windows.Forms.Panel contentPanel;
		private ZenlaNia.Controls.TabControl mainTabControl;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private ZenlaNia.Controls.Label titleLabel;
		private System.ComponentModel.BackgroundWorker backgroundWorker;
		private System.Windows.Forms.Timer focusTimer;
		private System.ComponentModel.IContainer components;
		private ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox helpBox;
		private ZenlaNia.Controls.Label progressiveDisclosureLabel;
		private ZenlaNia.Controls.ToolbarsManager toolbarsManager;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _CreateProjectDialog_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _CreateProjectDialog_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _CreateProjectDialog_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _CreateProjectDialog_Toolbars_Dock_Area_Bottom;
		#region Designer

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool7 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("AccountsGridContextMenu");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("DeleteAccount");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ImportAccounts");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ImportAccounts");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("DeleteAccount");
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			this.createProjectTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.projectNameEditor = new ZenlaNia.Controls.TextEditor();
			this.openAfterSavingCheckBox = new ZenlaNia.Controls.CheckBox();
			this.nameLabel = new ZenlaNia.Controls.Label();
			this.folderLabel = new ZenlaNia.Controls.Label();
			this.browseButton = new ZenlaNia.Controls.Button();
			this.folderEditor = new ZenlaNia.Controls.TextEditor();
			this.progressiveDisclosureLabel = new ZenlaNia.Controls.Label();
			this.progressTabPage = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.progressDetailsLabel = new ZenlaNia.Controls.Label();
			this.cancelBackgroundWorkerLabel = new ZenlaNia.Controls.Label();
			this.progressDetailsTitleLabel = new ZenlaNia.Controls.Label();
			this.detailsProgressBar = new System.Windows.Forms.ProgressBar();
			this.mainProgressBar = new System.Windows.Forms.ProgressBar();
			this.okButton = new ZenlaNia.Controls.Button();
			this.cancelledButton = new ZenlaNia.Controls.Button();
			this.paddingPanel = new System.Windows.Forms.Panel();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.mainTabControl = new ZenlaNia.Controls.TabControl();
			this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.titleLabel = new ZenlaNia.Controls.Label();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.focusTimer = new System.Windows.Forms.Timer(this.components);
			this._CreateProjectDialog_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this._CreateProjectDialog_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._CreateProjectDialog_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.helpBox = new ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox();
			this.createProjectTabPage.SuspendLayout();
			this.progressTabPage.SuspendLayout();
			this.paddingPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).BeginInit();
			this.mainTabControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
			this.SuspendLayout();
			// 
			// createProjectTabPage
			// 
			this.createProjectTabPage.Controls.Add(this.projectNameEditor);
			this.createProjectTabPage.Controls.Add(this.openAfterSavingCheckBox);
			this.createProjectTabPage.Controls.Add(this.nameLabel);
			this.createProjectTabPage.Controls.Add(this.folderLabel);
			this.createProjectTabPage.Controls.Add(this.browseButton);
			this.createProjectTabPage.Controls.Add(this.folderEditor);
			this.createProjectTabPage.Controls.Add(this.progressiveDisclosureLabel);
			this.createProjectTabPage.Location = new System.Drawing.Point(0, 0);
			this.createProjectTabPage.Name = "createProjectTabPage";
			this.createProjectTabPage.Size = new System.Drawing.Size(494, 270);
			// 
			// projectNameEditor
			// 
			this.projectNameEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.projectNameEditor.EnterBehavior = ZenlaNia.Controls.TextEditorEnterBehavior.PerformKeyClick;
			this.projectNameEditor.Location = new System.Drawing.Point(130, 0);
			this.projectNameEditor.Name = "projectNameEditor";
			this.projectNameEditor.Size = new System.Drawing.Size(364, 21);
			this.projectNameEditor.TabIndex = 1;
			this.projectNameEditor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.nameEditor_KeyPress);
			// 
			// openAfterSavingCheckBox
			// 
			this.openAfterSavingCheckBox.AutoSize = true;
			this.openAfterSavingCheckBox.Checked = true;
			this.openAfterSavingCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.openAfterSavingCheckBox.Location = new System.Drawing.Point(130, 154);
			this.openAfterSavingCheckBox.Margin = new System.Windows.Forms.Padding(0, 5, 0, 1);
			this.openAfterSavingCheckBox.Name = "openAfterSavingCheckBox";
			this.openAfterSavingCheckBox.Size = new System.Drawing.Size(174, 19);
			this.openAfterSavingCheckBox.TabIndex = 8;
			this.openAfterSavingCheckBox.Text = "Nach dem Speichern öffnen";
			this.openAfterSavingCheckBox.Visible = false;
			// 
			// nameLabel
			// 
			this.nameLabel.AutoSize = false;
			this.nameLabel.Location = new System.Drawing.Point(0, 3);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(128, 15);
			this.nameLabel.TabIndex = 0;
			this.nameLabel.Text = "Projektname:";
			// 
			// folderLabel
			// 
			this.folderLabel.AutoSize = false;
			this.folderLabel.Location = new System.Drawing.Point(0, 47);
			this.folderLabel.Name = "folderLabel";
			this.folderLabel.Size = new System.Drawing.Size(128, 15);
			this.folderLabel.TabIndex = 4;
			this.folderLabel.Text = "Anlegen in Ordner:";
			this.folderLabel.Visible = false;
			// 
			// browseButton
			// 
			this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browseButton.Location = new System.Drawing.Point(394, 70);
			this.browseButton.Margin = new System.Windows.Forms.Padding(6, 5, 0, 0);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(100, 23);
			this.browseButton.TabIndex = 7;
			this.browseButton.Text = "Durchsuchen...";
			this.browseButton.Visible = false;
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// folderEditor
			// 
			this.folderEditor.AllowCut = false;
			this.folderEditor.AllowPaste = false;
			this.folderEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.folderEditor.Location = new System.Drawing.Point(130, 44);
			this.folderEditor.Name = "folderEditor";
			this.folderEditor.ReadOnly = true;
			this.folderEditor.Size = new System.Drawing.Size(364, 21);
			this.folderEditor.TabIndex = 5;
			this.folderEditor.Visible = false;
			// 
			// progressiveDisclosureLabel
			// 
			this.progressiveDisclosureLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressiveDisclosureLabel.AutoSize = false;
			this.progressiveDisclosureLabel.ForeColor = System.Drawing.Color.Black;
			this.progressiveDisclosureLabel.Location = new System.Drawing.Point(130, 44);
			this.progressiveDisclosureLabel.Name = "progressiveDisclosureLabel";
			this.progressiveDisclosureLabel.Size = new System.Drawing.Size(364, 100);
			this.progressiveDisclosureLabel.TabIndex = 6;
			this.progressiveDisclosureLabel.Text = "progressiveDisclosure";
			this.progressiveDisclosureLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.progressiveDisclosureLabel_LinkClicked);
			// 
			// progressTabPage
			// 
			this.progressTabPage.Controls.Add(this.progressDetailsLabel);
			this.progressTabPage.Controls.Add(this.cancelBackgroundWorkerLabel);
			this.progressTabPage.Controls.Add(this.progressDetailsTitleLabel);
			this.progressTabPage.Controls.Add(this.detailsProgressBar);
			this.progressTabPage.Controls.Add(this.mainProgressBar);
			this.progressTabPage.Location = new System.Drawing.Point(-10000, -10000);
			this.progressTabPage.Name = "progressTabPage";
			this.progressTabPage.Size = new System.Drawing.Size(494, 270);
			// 
			// progressDetailsLabel
			// 
			this.progressDetailsLabel.Location = new System.Drawing.Point(0, 170);
			this.progressDetailsLabel.Name = "progressDetailsLabel";
			this.progressDetailsLabel.Size = new System.Drawing.Size(0, 15);
			this.progressDetailsLabel.TabIndex = 4;
			this.progressDetailsLabel.Visible = false;
			// 
			// cancelBackgroundWorkerLabel
			// 
			this.cancelBackgroundWorkerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cancelBackgroundWorkerLabel.Location = new System.Drawing.Point(0, 253);
			this.cancelBackgroundWorkerLabel.Name = "cancelBackgroundWorkerLabel";
			this.cancelBackgroundWorkerLabel.Size = new System.Drawing.Size(53, 15);
			this.cancelBackgroundWorkerLabel.TabIndex = 5;
			this.cancelBackgroundWorkerLabel.Text = "Abbruch";
			this.cancelBackgroundWorkerLabel.Visible = false;
			// 
			// progressDetailsTitleLabel
			// 
			this.progressDetailsTitleLabel.Location = new System.Drawing.Point(0, 120);
			this.progressDetailsTitleLabel.Name = "progressDetailsTitleLabel";
			this.progressDetailsTitleLabel.Size = new System.Drawing.Size(61, 15);
			this.progressDetailsTitleLabel.TabIndex = 2;
			this.progressDetailsTitleLabel.Text = "Fortschritt";
			// 
			// detailsProgressBar
			// 
			this.detailsProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.detailsProgressBar.Location = new System.Drawing.Point(0, 145);
			this.detailsProgressBar.Margin = new System.Windows.Forms.Padding(0, 20, 20, 0);
			this.detailsProgressBar.Name = "detailsProgressBar";
			this.detailsProgressBar.Size = new System.Drawing.Size(494, 21);
			this.detailsProgressBar.TabIndex = 3;
			// 
			// mainProgressBar
			// 
			this.mainProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mainProgressBar.Location = new System.Drawing.Point(0, 70);
			this.mainProgressBar.Margin = new System.Windows.Forms.Padding(0, 20, 20, 0);
			this.mainProgressBar.Name = "mainProgressBar";
			this.mainProgressBar.Size = new System.Drawing.Size(494, 21);
			this.mainProgressBar.TabIndex = 1;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(318, 331);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(85, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelledButton
			// 
			this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelledButton.Location = new System.Drawing.Point(409, 331);
			this.cancelledButton.Name = "cancelledButton";
			this.cancelledButton.Size = new System.Drawing.Size(85, 23);
			this.cancelledButton.TabIndex = 4;
			this.cancelledButton.Text = "Abbrechen";
			// 
			// paddingPanel
			// 
			this.paddingPanel.Controls.Add(this.contentPanel);
			this.paddingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.paddingPanel.Location = new System.Drawing.Point(0, 0);
			this.paddingPanel.Name = "paddingPanel";
			this.paddingPanel.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
			this.paddingPanel.Size = new System.Drawing.Size(534, 384);
			this.paddingPanel.TabIndex = 0;
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.mainTabControl);
			this.contentPanel.Controls.Add(this.titleLabel);
			this.contentPanel.Controls.Add(this.okButton);
			this.contentPanel.Controls.Add(this.cancelledButton);
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.Location = new System.Drawing.Point(20, 20);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Padding = new System.Windows.Forms.Padding(0, 41, 0, 43);
			this.contentPanel.Size = new System.Drawing.Size(494, 354);
			this.contentPanel.TabIndex = 0;
			// 
			// mainTabControl
			// 
			this.mainTabControl.Controls.Add(this.ultraTabSharedControlsPage1);
			this.mainTabControl.Controls.Add(this.createProjectTabPage);
			this.mainTabControl.Controls.Add(this.progressTabPage);
			this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTabControl.Location = new System.Drawing.Point(0, 41);
			this.mainTabControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 20);
			this.mainTabControl.Name = "mainTabControl";
			this.mainTabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
			this.mainTabControl.Size = new System.Drawing.Size(494, 270);
			this.mainTabControl.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.Wizard;
			this.mainTabControl.TabIndex = 1;
			ultraTab1.Key = "CreateProject";
			ultraTab1.TabPage = this.createProjectTabPage;
			ultraTab1.Text = "tab1";
			ultraTab2.Key = "Progress";
			ultraTab2.TabPage = this.progressTabPage;
			ultraTab2.Text = "tab2";
			this.mainTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
			this.mainTabControl.SelectedTabChanging += new Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventHandler(this.mainTabControl_SelectedTabChanging);
			this.mainTabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.mainTabControl_SelectedTabChanged);
			// 
			// ultraTabSharedControlsPage1
			// 
			this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
			this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(494, 270);
			// 
			// titleLabel
			// 
			this.titleLabel.Location = new System.Drawing.Point(0, 0);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(107, 21);
			this.titleLabel.Style = ZenlaNia.Controls.LabelStyle.TitleSmall;
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Neues Projekt";
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// focusTimer
			// 
			this.focusTimer.Tick += new System.EventHandler(this.focusTimer_Tick);
			// 
			// _CreateProjectDialog_Toolbars_Dock_Area_Left
			// 
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.White;
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.Name = "_CreateProjectDialog_Toolbars_Dock_Area_Left";
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 384);
			this._CreateProjectDialog_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
			// 
			// toolbarsManager
			// 
			this.toolbarsManager.DesignerFlags = 1;
			this.toolbarsManager.DockWithinContainer = this;
			this.toolbarsManager.DockWithinContainerBaseType = typeof(ZenlaNia.Controls.FormBase);
			this.toolbarsManager.ShowFullMenusDelay = 500;
			popupMenuTool7.SharedPropsInternal.Caption = "AccountsGridContextMenu";
			popupMenuTool7.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool7,
            buttonTool8});
			buttonTool5.SharedPropsInternal.Caption = "ImportAccounts";
			appearance7.Image = global::ZenlaNia.Garvetro.Shell.Properties.Resources.Delete;
			buttonTool6.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
			buttonTool6.SharedPropsInternal.Caption = "DeleteAccount";
			this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool7,
            buttonTool5,
            buttonTool6});
			// 
			// _CreateProjectDialog_Toolbars_Dock_Area_Right
			// 
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.White;
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(734, 0);
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.Name = "_CreateProjectDialog_Toolbars_Dock_Area_Right";
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 384);
			this._CreateProjectDialog_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
			// 
			// _CreateProjectDialog_Toolbars_Dock_Area_Top
			// 
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.White;
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.Name = "_CreateProjectDialog_Toolbars_Dock_Area_Top";
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(734, 0);
			this._CreateProjectDialog_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
			// 
			// _CreateProjectDialog_Toolbars_Dock_Area_Bottom
			// 
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.White;
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 384);
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.Name = "_CreateProjectDialog_Toolbars_Dock_Area_Bottom";
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(734, 0);
			this._CreateProjectDialog_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
			// 
			// helpBox
			// 
			this.helpBox.Dock = System.Windows.Forms.DockStyle.Right;
			this.helpBox.Location = new System.Drawing.Point(534, 0);
			this.helpBox.Margin = new System.Windows.Forms.Padding(0);
			this.helpBox.Name = "helpBox";
			this.helpBox.Size = new System.Drawing.Size(200, 384);
			this.helpBox.TabIndex = 2;
			// 
			// CreateProjectDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelledButton;
			this.ClientSize = new System.Drawing.Size(734, 384);
			this.Controls.Add(this.paddingPanel);
			this.Controls.Add(this.helpBox);
			this.Controls.Add(this._CreateProjectDialog_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._CreateProjectDialog_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._CreateProjectDialog_Toolbars_Dock_Area_Bottom);
			this.Controls.Add(this._CreateProjectDialog_Toolbars_Dock_Area_Top);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(750, 420);
			this.Name = "CreateProjectDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Neues Projekt";
			this.createProjectTabPage.ResumeLayout(false);
			this.createProjectTabPage.PerformLayout();
			this.progressTabPage.ResumeLayout(false);
			this.progressTabPage.PerformLayout();
			this.paddingPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).EndInit();
			this.mainTabControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
