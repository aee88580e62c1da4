using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gibraltar.Agent;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ColorScheme = ZenlaNia.Drawing.ColorScheme;

namespace ZenlaNia.Garvetro.Shell
{
    public class ConvertProjectsDialog : FormBase
    {
        #region Fields
        private BackgroundWorker _localBackgroundWorker;
        private IContainer components;
        private System.Windows.Forms.Panel contentPanel;
        private ZenlaNia.Controls.ProgressBar progressBar;
        private System.Windows.Forms.Label infoLabel;
        private ZenlaNia.Controls.TabControl mainTabControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl progressTabPageControl;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl startTabPageControl;
        private System.Windows.Forms.Label startTitleLabel;
        private System.Windows.Forms.TextBox folderEditor;
        private System.Windows.Forms.Label projectFolderLabel;
        private ZenlaNia.Controls.RadioButton convertRadioButton;
        private ZenlaNia.Controls.RadioButton dontConvertRadioButton;
        private ZenlaNia.Controls.Button browseButton;
        private ZenlaNia.Controls.Button okButton;
        private ZenlaNia.Controls.Button cancelledButton;
        #endregion

        #region Methods
        #region Protected

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Text = ZenlaNia.Resources.FormTexts.ConvertProjectsDialog;

        }
        #endregion
        #endregion
        #region Constructors
        public ConvertProjectsDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        #region Protected

        protected override void ChangeColorScheme(ColorScheme colorScheme)
        {
            Icon = ColorSchemeUtility.GetIcon(colorScheme.Identifier, false);
            folderEditor.BackColor = colorScheme.ReadOnly;
            base.ChangeColorScheme(colorScheme);
        }

        #endregion
        #region Private
        private void ConvertProjects()
        {
            Exception error = null;
            try
            {
                string folderPath = folderEditor.Text;
                if (!string.IsNullOrEmpty(folderPath) && folderPath != ZenlaNia.Resources.ControlTexts.ConvertProjectsDialog_DefaultProjectFolder)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                    _localBackgroundWorker = new BackgroundWorker();
                    _localBackgroundWorker.WorkerReportsProgress = true;
                    ObserveLegacyBatchConversionWorker(true);  
                    _localBackgroundWorker.RunWorkerAsync(directoryInfo);
                }
                else if (!string.IsNullOrEmpty(Program.LegacyMyDocumentsPath))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(Program.LegacyMyDocumentsPath, "Projects"));
                    if (directoryInfo.Exists)
                    {
                        _localBackgroundWorker = new BackgroundWorker();
                        _localBackgroundWorker.WorkerReportsProgress = true;
                        ObserveLegacyBatchConversionWorker(true);
                        _localBackgroundWorker.RunWorkerAsync(directoryInfo);
                    }
                }
                else
                {
                    string personalProjectsFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Garvetro", "Projects");
                    if (!Directory.Exists(personalProjectsFolderPath))
                    {
                        return;
                    }
                    _localBackgroundWorker = new BackgroundWorker();
                    _localBackgroundWorker.WorkerReportsProgress = true;
                    ObserveLegacyBatchConversionWorker(true);
                    _localBackgroundWorker.RunWorkerAsync(new DirectoryInfo(personalProjectsFolderPath));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, null, ex.Message, null);
                error = ex;
            }
            finally
            {
                // No worker started (the default folder does not exist, also where the return above leaves): the dialog says so too.
                if (_localBackgroundWorker == null)
                    localBackgroundWorker_RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(NothingFound(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Garvetro", "Projects")), error, false));
            }
        }

        static string NothingFound(string folderPath) => string.Format("No projects of earlier versions were found in {0}.", folderPath);

        public override void Localize()
        {
            LocalizationSupport.LocalizeControls(this, okButton, browseButton, cancelledButton, startTitleLabel);
            dontConvertRadioButton.Text = ZenlaNia.Resources.ControlTexts.ConvertProjectsDialog_dontConvertRadioButton;
            convertRadioButton.Text = ZenlaNia.Resources.Strings.Yes;
            projectFolderLabel.Text = ZenlaNia.Resources.ControlTexts.ConvertProjectsDialog_projectFolderLabel;
            folderEditor.Text = ZenlaNia.Resources.ControlTexts.ConvertProjectsDialog_DefaultProjectFolder;
            base.Localize();
        }
        private void ObserveLegacyBatchConversionWorker(bool start)
        {
            if (start)
            {
                _localBackgroundWorker.DoWork += new DoWorkEventHandler(LegacyBatchConversionWorker_DoWork);
                _localBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(localBackgroundWorker_ProgressChanged);
                _localBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(localBackgroundWorker_RunWorkerCompleted);
            }
            else
            {
                _localBackgroundWorker.DoWork -= new DoWorkEventHandler(LegacyBatchConversionWorker_DoWork);
                _localBackgroundWorker.ProgressChanged -= new ProgressChangedEventHandler(localBackgroundWorker_ProgressChanged);
                _localBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(localBackgroundWorker_RunWorkerCompleted);
            }
        }
        #endregion
        #region Eventhandler
        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                DirectoryInfo directoryInfo = string.IsNullOrEmpty(Program.LegacyMyDocumentsPath) ? new DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)) : new DirectoryInfo(Path.Combine(Program.LegacyMyDocumentsPath, "Projects"));
                if (directoryInfo.Exists)
                {
                    folderBrowserDialog.SelectedPath = directoryInfo.FullName;
                }
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                {
                    folderEditor.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }
        private void cancelledButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void LegacyBatchConversionWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
            DirectoryInfo directoryInfo = (DirectoryInfo)e.Argument;

            var legacyProjectsFiles = System.IO.Path2.GetFilesSafe(directoryInfo, "*.ctv", SearchOption.AllDirectories).ToList();
            legacyProjectsFiles.AddRange(System.IO.Path2.GetFilesSafe(directoryInfo, "*.ctv3", SearchOption.AllDirectories));
            legacyProjectsFiles.AddRange(System.IO.Path2.GetFilesSafe(directoryInfo, "*.ctt3", SearchOption.AllDirectories));
            legacyProjectsFiles.AddRange(System.IO.Path2.GetFilesSafe(directoryInfo, "*.ctv4", SearchOption.AllDirectories));
            legacyProjectsFiles.AddRange(System.IO.Path2.GetFilesSafe(directoryInfo, "*.ctt4", SearchOption.AllDirectories));
            // The dialog stays open with what happened when nothing was converted (see RunWorkerCompleted).
            if (legacyProjectsFiles.Count == 0)
                e.Result = NothingFound(directoryInfo.FullName);
            foreach (FileInfo fileInfo in legacyProjectsFiles.GroupBy(file => file.FullName).Select(files => files.First()).ToList())
            {
                DesktopProjectConfiguration projectConfiguration = new DesktopProjectConfiguration(Program.Engine, fileInfo.FullName);
                if (projectConfiguration.SQLiteProjectInfo.FileExists)
                {
                    if (projectConfiguration.SQLiteProjectInfo.HasInvalidMacFilePath)
                    {
                        continue;
                    }
                    if (projectConfiguration.SQLiteProjectInfo.Success && (projectConfiguration.SQLiteProjectInfo.IsNewerThanSupportedVersion ?? true) != true && (!(projectConfiguration.SQLiteProjectInfo.NeedsConversionToLastC2Version ?? true) || !(projectConfiguration.SQLiteProjectInfo.IsJetMultiUser ?? true)))
                    {
                        string projectName = Path.GetFileNameWithoutExtension(fileInfo.Name);
                        string resourceString = ZenlaNia.Resources.Strings.ConvertProjectProgressText_C4_Auto;
                        if (fileInfo.Extension.IndexOf("3") != -1)
                        {
                            resourceString = ZenlaNia.Resources.Strings.ConvertProjectProgressText_C3_Auto;
                        }
                        else if (fileInfo.Extension.ToLowerInvariant().Equals(".ctv"))
                        {
                            resourceString = ZenlaNia.Resources.Strings.ConvertProjectProgressText_C2_Auto;
                        }
                        backgroundWorker.ReportProgressSafe(-1, string.Format(resourceString, projectName));
                        if (ZenlaNia.Environment.VerboseLogging)
                        {
                            Log.Verbose(string.Empty, "Convert project (Start)", fileInfo.FullName);
                        }
                        DirectoryInfo projectsDirectory = new DirectoryInfo(Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Projects, null));                        
                        string fileName = Program.Engine.Projects.CreateProjectFolders(projectsDirectory, projectName, false);
                        try
                        {
                            projectConfiguration.SQLiteProjectInfo.ConvertToCurrentVersion(Program.Engine, fileName, backgroundWorker);
                            e.Result = string.Format("{0}{1}: converted into {2}\r\n", e.Result, fileInfo.Name, fileName);
                            if (ZenlaNia.Environment.VerboseLogging)
                            {
                                Log.Verbose(string.Empty, "Convert project (End)", fileInfo.FullName);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, string.Empty, ex.Message, null);
                            e.Result = string.Format("{0}{1}: {2}\r\n", e.Result, fileInfo.Name, ex.Message);
                            try
                            {
                                string directoryName = Path.GetDirectoryName(fileName);
                                if (Directory.Exists(directoryName))
                                {
                                    Directory.Delete(directoryName, true);
                                }
                            }
                            catch (Exception ex2)
                            {
                                Log.Error(ex2, string.Empty, ex2.Message, null);
                            }
                        }
                    }
                    else
                        e.Result = string.Format("{0}{1}: {2}\r\n", e.Result, fileInfo.Name, projectConfiguration.ErrorMessage);
                }
            }
        }
        internal void localBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var report = e.Error?.Message ?? e.Result as string;
            if (report != null)
            {
                // The report stays, with the button that closes the dialog (and Escape) on the progress page.
                infoLabel.Text = report;
                cancelledButton.Text = ZenlaNia.Resources.ControlTexts.CloseButton;
                cancelledButton.Parent = contentPanel;
                cancelledButton.BringToFront();
                CancelButton = cancelledButton;
                // The OK button that had the focus is gone with the start page; without this the keys (Escape) reach no control.
                cancelledButton.Focus();
                return;
            }
            this.Close();
        }
        private void localBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null && e.ProgressPercentage == -1)
            {
                infoLabel.Text = e.UserState.ToString();
            }
            if (e.ProgressPercentage <= 0)
            {
                return;
            }
            progressBar.Value = e.ProgressPercentage;
        }
        private void okButton_Click(object sender, EventArgs e)
        {
            if (dontConvertRadioButton.Checked)
            {
                this.Close();
            }
            else
            {
                mainTabControl.SelectedTab = progressTabPageControl.Tab;
                ConvertProjects();
            }
        }
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            browseButton.Enabled = convertRadioButton.Checked;
        }
        #endregion
        #endregion
        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [System.CodeDom.Compiler.GeneratedCode("Windows Forms Designer", "2010")]
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertProjectsDialog));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this.startTabPageControl = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.okButton = new ZenlaNia.Controls.Button();
            this.cancelledButton = new ZenlaNia.Controls.Button();
            this.browseButton = new ZenlaNia.Controls.Button();
            this.folderEditor = new System.Windows.Forms.TextBox();
            this.projectFolderLabel = new System.Windows.Forms.Label();
            this.convertRadioButton = new ZenlaNia.Controls.RadioButton();
            this.dontConvertRadioButton = new ZenlaNia.Controls.RadioButton();
            this.startTitleLabel = new System.Windows.Forms.Label();
            this.progressTabPageControl = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.infoLabel = new System.Windows.Forms.Label();
            this.progressBar = new ZenlaNia.Controls.ProgressBar();
            this.mainTabControl = new ZenlaNia.Controls.TabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.startTabPageControl.SuspendLayout();
            this.progressTabPageControl.SuspendLayout();
            this.contentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).BeginInit();
            this.mainTabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // startTabPageControl
            // 
            this.startTabPageControl.Controls.Add(this.okButton);
            this.startTabPageControl.Controls.Add(this.cancelledButton);
            this.startTabPageControl.Controls.Add(this.browseButton);
            this.startTabPageControl.Controls.Add(this.folderEditor);
            this.startTabPageControl.Controls.Add(this.projectFolderLabel);
            this.startTabPageControl.Controls.Add(this.convertRadioButton);
            this.startTabPageControl.Controls.Add(this.dontConvertRadioButton);
            this.startTabPageControl.Controls.Add(this.startTitleLabel);
            this.startTabPageControl.Location = new System.Drawing.Point(0, 0);
            this.startTabPageControl.Name = "startTabPageControl";
            this.startTabPageControl.Size = new System.Drawing.Size(493, 185);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(317, 162);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(85, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelledButton
            // 
            this.cancelledButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelledButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelledButton.Location = new System.Drawing.Point(408, 162);
            this.cancelledButton.Name = "cancelledButton";
            this.cancelledButton.Size = new System.Drawing.Size(85, 23);
            this.cancelledButton.TabIndex = 7;
            this.cancelledButton.Text = "Abbrechen";
            this.cancelledButton.Click += new System.EventHandler(this.cancelledButton_Click);
            // 
            // browseButton
            // 
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Location = new System.Drawing.Point(393, 108);
            this.browseButton.Margin = new System.Windows.Forms.Padding(6, 5, 0, 0);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(100, 23);
            this.browseButton.TabIndex = 5;
            this.browseButton.Text = "Durchsuchen...";
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // folderEditor
            // 
            this.folderEditor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.folderEditor.Location = new System.Drawing.Point(121, 108);
            this.folderEditor.Name = "folderEditor";
            this.folderEditor.ReadOnly = true;
            this.folderEditor.Size = new System.Drawing.Size(268, 23);
            this.folderEditor.TabIndex = 4;
            // 
            // projectFolderLabel
            // 
            this.projectFolderLabel.Location = new System.Drawing.Point(12, 112);
            this.projectFolderLabel.Name = "projectFolderLabel";
            this.projectFolderLabel.Size = new System.Drawing.Size(103, 19);
            this.projectFolderLabel.TabIndex = 3;
            this.projectFolderLabel.Text = " Projektordner: ";
            // 
            // convertRadioButton
            // 
            this.convertRadioButton.AutoSize = true;
            this.convertRadioButton.Checked = true;
            this.convertRadioButton.Location = new System.Drawing.Point(0, 84);
            this.convertRadioButton.Name = "convertRadioButton";
            this.convertRadioButton.Size = new System.Drawing.Size(35, 19);
            this.convertRadioButton.TabIndex = 2;
            this.convertRadioButton.TabStop = true;
            this.convertRadioButton.Text = "Ja";
            this.convertRadioButton.UseVisualStyleBackColor = true;
            this.convertRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // dontConvertRadioButton
            // 
            this.dontConvertRadioButton.Location = new System.Drawing.Point(0, 65);
            this.dontConvertRadioButton.Name = "dontConvertRadioButton";
            this.dontConvertRadioButton.Size = new System.Drawing.Size(493, 19);
            this.dontConvertRadioButton.TabIndex = 1;
            this.dontConvertRadioButton.Text = "Nein, ich wähle die Projekte selber aus, die konvertiert werden sollen.";
            this.dontConvertRadioButton.UseVisualStyleBackColor = true;
            this.dontConvertRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // startTitleLabel
            // 
            this.startTitleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.startTitleLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.startTitleLabel.Location = new System.Drawing.Point(0, 0);
            this.startTitleLabel.Name = "startTitleLabel";
            this.startTitleLabel.Size = new System.Drawing.Size(493, 65);
            this.startTitleLabel.TabIndex = 0;
            this.startTitleLabel.Text = resources.GetString("startTitleLabel.Text");
            // 
            // progressTabPageControl
            // 
            this.progressTabPageControl.Controls.Add(this.contentPanel);
            this.progressTabPageControl.Location = new System.Drawing.Point(-10000, -10000);
            this.progressTabPageControl.Name = "progressTabPageControl";
            this.progressTabPageControl.Size = new System.Drawing.Size(493, 185);
            // 
            // contentPanel
            // 
            this.contentPanel.Controls.Add(this.infoLabel);
            this.contentPanel.Controls.Add(this.progressBar);
            this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel.Location = new System.Drawing.Point(0, 0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Padding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this.contentPanel.Size = new System.Drawing.Size(493, 185);
            this.contentPanel.TabIndex = 0;
            // 
            // infoLabel
            // 
            this.infoLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.infoLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.infoLabel.Location = new System.Drawing.Point(0, 40);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(493, 145);
            this.infoLabel.TabIndex = 1;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColor = System.Drawing.Color.White;
            appearance1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(176)))), ((int)(((byte)(180)))), ((int)(((byte)(176)))));
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance1.ForeColor = System.Drawing.Color.Black;
            this.progressBar.FillAppearance = appearance1;
            this.progressBar.Location = new System.Drawing.Point(0, 0);
            this.progressBar.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(493, 23);
            this.progressBar.TabIndex = 0;
            this.progressBar.Text = "[Formatted]";
            // 
            // mainTabControl
            // 
            this.mainTabControl.Controls.Add(this.ultraTabSharedControlsPage1);
            this.mainTabControl.Controls.Add(this.progressTabPageControl);
            this.mainTabControl.Controls.Add(this.startTabPageControl);
            this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTabControl.Location = new System.Drawing.Point(20, 20);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.mainTabControl.Size = new System.Drawing.Size(493, 185);
            this.mainTabControl.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.Wizard;
            this.mainTabControl.TabIndex = 1;
            ultraTab1.Key = "Start";
            ultraTab1.TabPage = this.startTabPageControl;
            ultraTab1.Text = "";
            ultraTab2.Key = "Progress";
            ultraTab2.TabPage = this.progressTabPageControl;
            ultraTab2.Text = "";
            this.mainTabControl.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2});
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(493, 185);
            // 
            // ConvertProjectsDialog
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(533, 215);
            this.Controls.Add(this.mainTabControl);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConvertProjectsDialog";
            this.Padding = new System.Windows.Forms.Padding(20, 20, 20, 10);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Garvetro";
            this.startTabPageControl.ResumeLayout(false);
            this.startTabPageControl.PerformLayout();
            this.progressTabPageControl.ResumeLayout(false);
            this.contentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainTabControl)).EndInit();
            this.mainTabControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
