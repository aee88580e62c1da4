/*
 * Collects a project name and a target folder, and either hands them back to the caller (new
 * project or conversion) or copies ProjectToCopy into that location. OnLoad fills the two editors
 * from FolderPath, ProjectName, ProjectToCopy or LegacyDesktopProjectConfiguration, and UpdateGui
 * enables OK only while both hold text. On OK without a project to copy, the dialog just closes
 * with OK; a Sqlite-type source is copied through GenericProgressDialog; a DbServer-type source
 * switches to the Progress tab, whose change handler saves the source and runs the
 * BackgroundWorker. Worker progress drives the two progress bars, and completion reports an error,
 * a cancellation or success, optionally reopening the new project in place of the source.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Gibraltar.Agent;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
    public partial class CreateProjectDialog : ZenlaNia.Controls.FormBase
    {
        #region Constants

        /// <summary>
        /// Marker appended to the project name when the legacy folder walk in OnLoad throws; a
        /// connection identifier ending in "Old.db" gives "Old (Garvetro 5)" before the default
        /// extension is applied.
        /// </summary>
        internal const string Garvetro5ProjectExtension = "(Garvetro 5)";

        #endregion

        #region Properties

        /// <summary>
        /// Read together with LegacyDesktopProjectConfiguration to pick conversion-mode window
        /// text, title and help; the dialog itself never sets it.
        /// </summary>
        internal bool IsGarvetro2Project
        {
            get;
            set;
        }

        /// <summary>
        /// Input and output: an initial folder that OnLoad normalizes to a full path, and the
        /// chosen folder written back from folderEditor when OK is pressed on the CreateProject
        /// tab. The too-long-path log also prints it combined with ProjectName.
        /// </summary>
        public string FolderPath
        {
            get;
            set;
        }

        /// <summary>
        /// When set, OnLoad ignores FolderPath and ProjectName, uses the default project folder and
        /// derives a unique name from this configuration's connection identifier.
        /// </summary>
        public DesktopProjectConfiguration LegacyDesktopProjectConfiguration
        {
            get;
            set;
        }

        /// <summary>
        /// Prefills the name editor only when no project is being copied; overwritten with the
        /// editor text on OK.
        /// </summary>
        public string ProjectName
        {
            get;
            set;
        }

        /// <summary>
        /// Source project for copy mode. When non-null, OK copies it instead of just closing, and
        /// the worker handlers read it, so it must stay set for the whole copy.
        /// </summary>
        public Project ProjectToCopy
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        public CreateProjectDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the folder picker in a loop until the user cancels, which returns with
        /// folderEditor unchanged, or picks a folder that passes both checks below; a failed check
        /// reopens the picker. Only a folder that passes is written to folderEditor and remembered
        /// as the starting folder for the next call.
        /// </summary>
        void BrowseForFolder()
        {
            string SelectedFolder;

            while (true)
            {
                using (var folderBrowserDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog())
                {
                    folderBrowserDialog.InitialDirectory = Program.Settings.InitialDirectories.GetInitialDirectory(InitialDirectoryContext.CreateProjectOutsideProjectFolder, null);
                    folderBrowserDialog.IsFolderPicker = true;
                    folderBrowserDialog.Title = Resources.Strings.CreateProjectDialog_FolderBrowserDialogDescription;
                    if (folderBrowserDialog.ShowDialog(this.Handle) != Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                    {
                        return;
                    }
                    SelectedFolder = folderBrowserDialog.FileName;
                }

                SyncFolderType syncFolderType = Path2.GetSyncFolderType(new DirectoryInfo(SelectedFolder));
                // The sync-folder warning appears only while the warning setting is on and the
                // chosen folder is detected as lying inside a sync folder.
                if (Program.Settings.Warnings.DropBox && syncFolderType != SyncFolderType.Nothing)
                {
                    using (var dialog = new GarvetroMessageBox(this))
                    {
                        dialog.Caption = ProductName;
                        dialog.Description = string.Format(Resources.Strings.SyncFolderWarning_NewProject, syncFolderType, Resources.ResourceHelper.GetEnumName(syncFolderType));
                        dialog.DontShowAgainCheckBox.Visible = true;
                        dialog.Icon = MessageBoxIcon.Exclamation;
                        dialog.OkButton.Text = Resources.Strings.Yes;
                        dialog.CancelledButton.Text = Resources.Strings.No;
                        // The No button is the accept button, so pressing Enter declines and
                        // reopens the picker rather than accepting the sync folder.
                        dialog.AcceptButton = dialog.CancelledButton;

                        if (dialog.ShowDialog(this) != DialogResult.OK)
                        {
                            continue;
                        }
                        // The don't-show-again choice is stored only when the user answers Yes;
                        // ticking it switches the warning off for later browses.
                        Program.Settings.Warnings.DropBox = !dialog.DontShowAgainCheckBox.Checked;
                    }
                }

                // The length limit counts the project name typed so far: a 210-character folder
                // plus the separator plus a 10-character name gives 221 and is refused with a
                // message.
                string itemToAdd = Path.Combine(SelectedFolder, projectNameEditor.Text);
                if (!string.IsNullOrEmpty(itemToAdd) && itemToAdd.Length > 220)
                {
                    var msg = string.Format(Resources.Strings.PathTooLongWarning_CreateProjectDialog, itemToAdd);
                    MessageBox.Show(msg, ProductName);
                    continue;
                }
                break;
            }
            folderEditor.Text = SelectedFolder;
            if (!string.IsNullOrEmpty(folderEditor.Text))
            {
                Program.Settings.InitialDirectories.SetInitialDirectoryContext(InitialDirectoryContext.CreateProjectOutsideProjectFolder, folderEditor.Text);
            }
        }

        /// <summary>
        /// Sets the form icon and the folder editor's read-only background from the scheme, and
        /// passes the scheme to the help box before the base class applies it.
        /// </summary>
        protected override void ChangeColorScheme(Drawing.ColorScheme colorScheme)
        {
            base.Icon = ColorSchemeUtility.GetIcon(colorScheme.Identifier, false);
            this.folderEditor.BackColor = colorScheme.ReadOnly;
            helpBox.ChangeColorScheme(colorScheme);
            base.ChangeColorScheme(colorScheme);
        }

        /// <summary>
        /// Builds the explanatory label from a format holding the default project folder and the
        /// link text, then registers a single link covering only that link text so the rest of the
        /// label is not clickable.
        /// </summary>
        public override void Localize()
        {
            ZenlaNia.Controls.LocalizationSupport.LocalizeControls(this,
                new System.Windows.Forms.Control[]
                {
                    nameLabel,
                    folderLabel,
                    browseButton,
                    openAfterSavingCheckBox,
                    cancelledButton,
                });

            var folderToDisplay = Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.DefaultProjectFolder, null);
            var userFolder      = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // String.Replace throws on an empty search string, and any string contains the empty
            // string, so the emptiness test is what guards the shortening step.
            if (folderToDisplay.Contains(userFolder) && !String.IsNullOrEmpty(userFolder))
            {
                // Shortens the personal-documents prefix to "..\" plus its last segment: with that
                // folder at C:\Home\Docs, the path C:\Home\Docs\Projects is shown as
                // ..\Docs\Projects.
                folderToDisplay = folderToDisplay.Replace(userFolder, @"..\" + Path.GetFileName(userFolder));
            }
            var linkTextToDisplay = ControlTexts.CreateProjectDialog_progressiveDisclosureLabel_LinkText;

            progressiveDisclosureLabel.Text = string.Format(ControlTexts.CreateProjectDialog_progressiveDisclosureLabel, folderToDisplay, linkTextToDisplay);
            // The link starts where the link text first occurs in the formatted label, and the old
            // links are cleared first so only this one remains after repeated localization.
            var startPosition = progressiveDisclosureLabel.Text.IndexOf(linkTextToDisplay);
            progressiveDisclosureLabel.Links.Clear();
            progressiveDisclosureLabel.Links.Add(startPosition, linkTextToDisplay.Length);
            base.Localize();
        }

        public override void LocalizeFormText()
        {
            if (ProjectToCopy == null)
            {
                // Conversion mode applies to Garvetro 2 projects and to legacy desktop
                // configurations. A project to copy takes precedence over both.
                var CEMode = (IsGarvetro2Project || LegacyDesktopProjectConfiguration != null) ? Resources.FormTexts.ConvertProjectsDialog : Resources.FormTexts.CreateProjectDialog;

                // The caption is the mode text followed by " - " and the product name.
                Text = CEMode + " - " + ProductName;
            }
            else
            {
                Text = Resources.FormTexts.SaveProjectAsNewDesktopLocalProjectDialog + " - " + ProductName;
            }
        }

        protected override void LocalizeToolbars()
        {
            base.LocalizeToolbars();
            // Runs after the base localization, so this caption is the one left on the
            // DeleteAccount tool.
            this.toolbarsManager.Tools["DeleteAccount"].SharedProps.Caption = Resources.Tools.DeleteGridRow;
        }

        /// <summary>
        /// With disclose true, replaces the explanatory label with the folder label, editor and
        /// browse button, and with showFileSelector also opens the picker at once. With disclose
        /// false, restores the label and resets folderEditor to the default project folder,
        /// dropping any folder chosen earlier.
        /// </summary>
        void ShowHideDisclosingLabel(bool disclose = true, bool showFileSelector = false)
        {
            if (disclose)
            {
                progressiveDisclosureLabel.Visible = false;
                folderLabel.Visible = true;
                folderEditor.Visible = true;
                browseButton.Visible = true;

                if (showFileSelector)
                {
                    BrowseForFolder();
                }
            }
            else
            {
                progressiveDisclosureLabel.Visible = true;
                folderLabel.Visible = false;
                folderEditor.Visible = false;
                folderEditor.Text = Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.DefaultProjectFolder, null);

                browseButton.Visible = false;
            }
        }

        #endregion

        #region FormBase Implementation

        /// <summary>
        /// Fills the editors for one of three modes: a plain new project, a copy of ProjectToCopy,
        /// or a conversion of LegacyDesktopProjectConfiguration, which takes precedence over the
        /// other two.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (LegacyDesktopProjectConfiguration == null)
            {
                // An empty or null FolderPath falls back to the default project folder.
                if (String.IsNullOrEmpty(FolderPath))
                {
                    folderEditor.Text = Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.DefaultProjectFolder, null);
                }
                else
                {
                    try
                    {
                        // DirectoryInfo turns a relative FolderPath into a full path; a path it
                        // rejects is logged as a warning and the default project folder is used
                        // instead.
                        var directoryInfo = new DirectoryInfo(FolderPath);
                        folderEditor.Text = directoryInfo.FullName;
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, string.Empty, ex.Message, null);
                        folderEditor.Text = Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.DefaultProjectFolder, null);
                    }
                }

                // Copy a desktop project to a new desktop project
                if (ProjectToCopy != null)
                {
                    // The open-after-saving choice is offered only when copying.
                    openAfterSavingCheckBox.Visible = true;

                    var projectName = ProjectToCopy.Name;
                    switch (ProjectToCopy.ProjectType)
                    {
                        case ProjectType.DbServer:
                            // For DbServer sources, one trailing copy suffix (matched ignoring
                            // case) is stripped and then added back, so copying a copy does not
                            // stack suffixes: with suffix S, "Site S" becomes "Site" and then
                            // "Site S" again, while "Site S S" becomes "Site S" and gets nothing
                            // more.
                            if (projectName.EndsWith(Resources.Strings.CopyProject_ProjectNameSuffix, StringComparison.OrdinalIgnoreCase))
                            {
                                projectName = projectName.Substring(0, projectName.Length - Resources.Strings.CopyProject_ProjectNameSuffix.Length).Trim();
                            }

                            if (!projectName.EndsWith(Resources.Strings.CopyProject_ProjectNameSuffix, StringComparison.OrdinalIgnoreCase))
                            {
                                projectName = string.Format("{0} {1}", projectName, Resources.Strings.CopyProject_ProjectNameSuffix);
                            }
                            break;
                        case ProjectType.Sqlite:
                            // Sqlite sources always get the local suffix appended; any other
                            // project type keeps its name unchanged.
                            projectName = string.Format("{0} {1}", projectName, Resources.Strings.CopyProject_LocalProjectNameSuffix);
                            break;
                    }

                    projectNameEditor.Text = projectName;
                }
                else if (!String.IsNullOrEmpty(ProjectName))
                {
                    projectNameEditor.Text = ProjectName;
                }
            }
            else
            {
                // Conversion always targets the default project folder; only the project name is
                // derived from the legacy connection identifier.
                var dbServerFolderPath = Program.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.DefaultProjectFolder, null);
                var directoryInfo = new DirectoryInfo(dbServerFolderPath);
                var projectNameWithoutExtension = string.Empty;

                // Check if the database is located within the Garvetro 3 folder
                var initialConnectionIdentifier = LegacyDesktopProjectConfiguration.ConnectionIdentifier;
                var initialProjectFolder = new DirectoryInfo(Path.GetDirectoryName(initialConnectionIdentifier));
                try
                {
                    var dbServerFolder = initialProjectFolder;
                    // The code walks up the ancestors of the legacy database folder looking for a
                    // folder named "Garvetro 3". If one is found, only the file name is used as the
                    // project name. Otherwise the whole connection identifier is used, and the
                    // extension is changed afterwards.
                    while (dbServerFolder.Name != "Garvetro 3")
                    {
                        dbServerFolder = dbServerFolder.Parent;
                        if (dbServerFolder == null)
                        {
                            break;
                        }
                    }

                    if (dbServerFolder == null)
                    {
                        projectNameWithoutExtension = initialConnectionIdentifier;
                    }
                    else
                    {
                        projectNameWithoutExtension = Path.GetFileName(LegacyDesktopProjectConfiguration.ConnectionIdentifier);
                    }
                }
                catch (Exception exception)
                {
                    // If the folder walk throws, the name falls back to the file name plus the
                    // Garvetro 5 marker, and the error is logged.
                    projectNameWithoutExtension = Path.GetFileNameWithoutExtension(initialConnectionIdentifier) + " " + Garvetro5ProjectExtension;
                    Log.Error(exception, string.Empty, exception.ToString(), null);
                }

                // The extension is replaced with the default one, so the unique-path lookup checks
                // against the file that would actually be created in the default folder.
                projectNameWithoutExtension = Path.ChangeExtension(projectNameWithoutExtension, Resources.FileDialogFilters.GarvetroDefaultExtension);

                // Only the file name without extension survives from the unique path, so a full
                // connection identifier used as the name above ends up as a bare name.
                projectNameWithoutExtension = Path.GetFileNameWithoutExtension(Path2.GetUniqueFilePath(directoryInfo, projectNameWithoutExtension, null));

                folderEditor.Text = directoryInfo.FullName;
                projectNameEditor.Text = projectNameWithoutExtension;
            }
            // Focus is moved to the name editor on the timer's first tick, after loading, rather
            // than during OnLoad.
            focusTimer.Start();
            base.OnLoad(e);
        }

        protected override void OnBeforeToolDropDown(BeforeToolDropdownEventArgs e)
        {
            base.OnBeforeToolDropDown(e);
        }

        /// <summary>
        /// Ctrl+F12 sends the help box its "Info" command and Ctrl+Shift+F12 its "Edit" command;
        /// both consume the key, and every other key goes to the base form.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((keyData & Keys.F12) == Keys.F12)
            {
                if (ModifierKeys == Keys.Control && ModifierKeys != Keys.Shift)
                {
                    if (this.helpBox != null)
                    {
                        this.helpBox.PerformCommand("Info", null);
                    }

                    return true;
                }

                if (ModifierKeys == (Keys.Control | Keys.Shift))
                {
                    if (this.helpBox != null)
                    {
                        this.helpBox.PerformCommand("Edit", null);
                    }

                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// On the CreateProject tab OK is enabled only while both the folder and the name editor
        /// contain text; on the Progress tab the button is left as it is.
        /// </summary>
        protected override void UpdateGui()
        {
            var selectedKey = this.mainTabControl.SelectedTab.Key;
            switch (selectedKey)
            {
                case "CreateProject":
                    okButton.Enabled = folderEditor.TextLength != 0 && projectNameEditor.TextLength != 0;
                    break;
            }

            base.UpdateGui();
        }

        protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
        {
            try
            {
                HandlePerformCommandException(null, key, tool, listToolItem);
                base.PerformCommand(key, tool, listToolItem, tag);
            }
            catch (Exception ex)
            {
                // An exception thrown by a command is passed to HandlePerformCommandException
                // instead of propagating to the caller.
                HandlePerformCommandException(ex, key, tool, listToolItem);
            }
        }

        #endregion

        #region Events

        void accountsGrid_BeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
        {
            e.DisplayPromptMsg = false;
            if (e.Rows.Length == 0)
            {
                return;
            }

            var message = StringUtility.FormatSmart(ZenlaNia.Resources.Strings.DeleteRowsConfirmation_Smart, e.Rows.Length);
            if (MessageBox.Show(this, message, this.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
            {
                e.Cancel = true;
            }
        }

        void backButton_Click(object sender, EventArgs e)
        {
            switch (this.mainTabControl.SelectedTab.Key)
            {
                case "ProjectLeader":
                    this.mainTabControl.SelectedTab = this.mainTabControl.Tabs["CreateProject"];
                    break;
                case "Accounts":
                    this.mainTabControl.SelectedTab = this.mainTabControl.Tabs["ProjectLeader"];
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread. The argument is the list of folder and name built in
        /// mainTabControl_SelectedTabChanged, combined into the new project's connection string.
        /// CreateCopy gets the worker so it can report progress, and a null result is turned into a
        /// cancellation, which RunWorkerCompleted reports as cancelled.
        /// </summary>
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parameters = (ArrayList)e.Argument;
            var projectConnectionString = Path.Combine(parameters[0].ToString(), parameters[1].ToString());
            var creationParameter = new ProjectCreationParameters { ConnectionString = projectConnectionString };

            var worker = sender as BackgroundWorker;
            e.Result = ProjectToCopy.CreateCopy(creationParameter, worker);
            e.Cancel = (e.Result == null);
        }

        /// <summary>
        /// Handles two kinds of report, and only for DbServer sources. A report whose state is a
        /// CopyProjectProgressStep sets the main bar and picks the detail title and bar style; any
        /// other report sets the detail bar and shows the state's text. For example, (40,
        /// CopyingAttachments) puts the main bar at 40, while a following (25, a file name) puts
        /// the detail bar at 25 and shows that name.
        /// </summary>
        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProjectToCopy.ProjectType == ProjectType.DbServer)
            {
                if (e.UserState is CopyProjectProgressStep)
                {
                    CopyProjectProgressStep step = (CopyProjectProgressStep)e.UserState;
                    mainProgressBar.Value = e.ProgressPercentage;

                    switch (step)
                    {
                        case CopyProjectProgressStep.CreatingProjectFolders:
                            detailsProgressBar.Style = ProgressBarStyle.Marquee;
                            progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_CreateProjectFolders;
                            progressDetailsLabel.Visible = false;
                            break;
                        case CopyProjectProgressStep.CopyingAttachments:
                            // Attachments are the only step with a measurable detail bar, so it
                            // switches to blocks, restarts at 0 and shows the per-file label;
                            // every other step uses a marquee and hides that label.
                            detailsProgressBar.Style = ProgressBarStyle.Blocks;
                            detailsProgressBar.Value = 0;
                            progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_CopyAttachments;
                            progressDetailsLabel.Visible = true;
                            break;
                        case CopyProjectProgressStep.CopyingProjectTemporarily:
                            detailsProgressBar.Style = ProgressBarStyle.Marquee;
                            progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_CopyProjectTemporarily;
                            progressDetailsLabel.Visible = false;
                            break;
                        case CopyProjectProgressStep.CopyingProjectUnprotect:
                            detailsProgressBar.Style = ProgressBarStyle.Marquee;
                            progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_UnprotectProject;
                            progressDetailsLabel.Visible = false;
                            break;
                        case CopyProjectProgressStep.CopyingProjectProtect:
                            detailsProgressBar.Style = ProgressBarStyle.Marquee;
                            progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_ProtectProject;
                            progressDetailsLabel.Visible = false;
                            break;
                        case CopyProjectProgressStep.CopyingProjectDesktop:
                            detailsProgressBar.Style = ProgressBarStyle.Marquee;
                            progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_ConfigureProject;
                            progressDetailsLabel.Visible = false;
                            break;
                        case CopyProjectProgressStep.CopyingProjectMoving:
                            detailsProgressBar.Style = ProgressBarStyle.Marquee;
                            progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_MoveProject;
                            progressDetailsLabel.Visible = false;
                            break;
                    }
                    return;
                }

                detailsProgressBar.Value = e.ProgressPercentage;
                // A null state clears the details label rather than showing stale text.
                progressDetailsLabel.Text =  e.UserState == null ? string.Empty : e.UserState.ToString();               
            }
        }

        /// <summary>
        /// Runs on the UI thread once the worker ends. Errors and cancellation both end with a
        /// Cancel result, which closes the modal dialog; success sets OK.
        /// </summary>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            detailsProgressBar.Visible = false;
            progressDetailsTitleLabel.Visible = false;

            if (e.Error != null)
            {
                mainProgressBar.Value = 0;
                // A path-too-long failure can carry the offending paths in its Data dictionary
                // under the keys "TooLongFolderPaths" and "TooLongFilePaths", each a list of
                // strings; other value types are ignored.
                PathTooLongException pathTooLongException = e.Error as PathTooLongException;

                if (pathTooLongException != null)
                {
                    List<string> fullPathsForTooLongFolders = null;
                    List<string> fullPathsForTooLongFiles = null;
                    if (pathTooLongException.Data != null)
                    {
                        foreach (DictionaryEntry item in pathTooLongException.Data)
                        {
                            var key = item.Key as string;
                            if (key == "TooLongFolderPaths")
                            {
                                fullPathsForTooLongFolders = item.Value as List<string>;
                            }
                            else if (key == "TooLongFilePaths")
                            {
                                fullPathsForTooLongFiles = item.Value as List<string>;
                            }
                        }
                    }

                    if (fullPathsForTooLongFolders != null && fullPathsForTooLongFolders.Count > 0 ||
                        fullPathsForTooLongFiles != null && fullPathsForTooLongFiles.Count > 0)
                    {
                        // The log is written next to the source project if a test file can be
                        // created there, otherwise in the temp folder; if neither is writable the
                        // plain error message is shown instead and no log is written.
                        var writableFolderCandidate = new DirectoryInfo(Path.GetDirectoryName(ProjectToCopy.DesktopProjectConfiguration.ConnectionIdentifier));
                        var desktopProjectFilesCouldBeReallocated = false;
                        bool wasolderSuccessful = Path2.TryCreateFile(writableFolderCandidate, false);
                        var logFilePath = string.Empty; 

                        if (!wasolderSuccessful)
                        {
                            writableFolderCandidate = new DirectoryInfo(Path.GetTempPath());
                            wasolderSuccessful = Path2.TryCreateFile(writableFolderCandidate, false);
                            if (wasolderSuccessful)
                            {
                                desktopProjectFilesCouldBeReallocated = true;
                            }
                        }
                        else
                        {
                            desktopProjectFilesCouldBeReallocated = true;
                        }

                        if(desktopProjectFilesCouldBeReallocated)
                        { 
                            logFilePath = "CopyErrors.txt";                           
                            // The log file name is resolved against the writable folder by
                            // GetUniqueFilePath, and the writer uses whatever path that returns.
                            logFilePath = Path2.GetUniqueFilePath(writableFolderCandidate, logFilePath, null);
                            var msgSourceProjectName = ProjectToCopy.Name;
                            var strb = new StringBuilder();
                            var strSepBar = "---------------------------------------------------------";

                            strb.AppendFormat("Error log for files/subfolders of project \"{0}\" written on {1}", msgSourceProjectName, DateTime.Now.ToString()).AppendLine();                            
                            strb.AppendLine().AppendLine("The following files/subfolders could not be created below the target path ...");
                            // FolderPath and ProjectName were set from the editors by
                            // okButton_Click before the copy started, so this is the target the
                            // user chose.
                            strb.AppendLine(Path.Combine(FolderPath, ProjectName).ToString());
                            strb.AppendLine("... as this would exceed the maximum path length of approx. 250 characters.");
                            strb.AppendLine().AppendLine();

                            if (fullPathsForTooLongFolders != null && fullPathsForTooLongFolders.Count > 0)
                            {
                                strb.AppendLine(strSepBar);
                                strb.AppendLine("(Sub)Folders to be created resulting in too long a path:");
                                strb.AppendLine(strSepBar);
                                strb.AppendFormat("{0,-7} {1}", "#Chars", "Path").AppendLine().AppendLine(strSepBar);
                                foreach (var path in fullPathsForTooLongFolders)
                                {
                                    // Each row is the path length left-aligned in a 7-character
                                    // column followed by the path: a 262-character path gives
                                    // "262" padded to "262    " and then a space and the path.
                                    strb.AppendFormat("{0,-7} {1}", path.ToString().Length.ToString(), path.ToString()).AppendLine();
                                }
                                strb.AppendLine(strSepBar).AppendLine().AppendLine();
                            }

                            if (fullPathsForTooLongFiles != null && fullPathsForTooLongFiles.Count > 0)
                            {
                                strb.AppendLine(strSepBar);
                                strb.AppendLine("Files to be copied resulting in too long a path:");
                                strb.AppendLine(strSepBar);
                                strb.AppendFormat("{0,-7} {1}", "#Chars", "Path").AppendLine().AppendLine(strSepBar);
                                foreach (var path in fullPathsForTooLongFiles)
                                {
                                    strb.AppendFormat("{0,-7} {1}", path.ToString().Length.ToString(), path.ToString()).AppendLine();
                                }
                                strb.AppendLine(strSepBar).AppendLine().AppendLine();
                            }
                            using (var sw = new StreamWriter(logFilePath))
                            {
                                sw.Write(strb.ToString());
                                sw.Flush();
                            }
                        }
                        else
                        {
                            MessageBox.Show(this, e.Error.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        string url = string.IsNullOrEmpty(logFilePath) ? string.Empty : "file:///" + logFilePath.Replace(@"\", "/");
                        string s = Resources.Strings.CopyProject_FailureWithLog;
                        s = String.Format(s, url);

                        using (var cb = new GarvetroMessageBox(this))
                        {
                            cb.CancelledButton.Visible = false;
                            cb.Caption = this.ProductName;

                            cb.DescriptionEditor.ShowLinkTooltips = false;
                            cb.DescriptionEditor.DetectHiddenLinks = true;
                            cb.Description = s;

                            cb.Icon = MessageBoxIcon.Warning;
                            cb.ShowDialog(this); 
                        }                                                                    
                    }
                    else
                    {
                        MessageBox.Show(this, e.Error.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
                else
                {
                    MessageBox.Show(this, e.Error.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                this.DialogResult = DialogResult.Cancel;
            }
            else if (e.Cancelled)
            {
                MessageBox.Show(this, Resources.Strings.ProcessHasBeenCancelled, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                try
                {
                    // On success the result is the new project's connection identifier, from which
                    // a configuration is built to open it.
                    mainProgressBar.Value = 100;
                    var dbServerProjectConfiguration = new DesktopProjectConfiguration(Program.Engine, e.Result.ToString());

                    if (openAfterSavingCheckBox.Checked)
                    {
                        MessageBox.Show(this, Resources.Strings.CopyProject_Successful, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // Make sure the StartForm will be display after closing the project
                        if (Program.ProjectShells.Count == 1)
                        {
                            Program.ShowStartFormAfterLastProjectShellQuit = true;
                        }

                        // Load Project
                        var shell = ProjectShell.GetShell(ProjectToCopy);
                        // The source project's shell is closed before the copy is opened; if no
                        // shells remain, the start form opens the copy, otherwise the active
                        // shell's main form does.
                        shell.Close();
                        if (!Program.ProjectShells.Any())
                        {
                            Program.StartForm.OpenProject(dbServerProjectConfiguration.ConnectionIdentifier);
                        }
                        else
                        {
                            Program.OpenProject(Program.ActiveProjectShell.PrimaryMainForm, dbServerProjectConfiguration.ConnectionIdentifier, null, false);
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, Resources.Strings.CopyProject_Successful2, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    DialogResult = DialogResult.OK;
                }
                catch (Exception exception)
                {
                    Log.Error(exception, string.Empty, exception.Message, null);
                    MessageBox.Show(this, exception.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.Cancel;
                }
            }
        }

        void browseButton_Click(object sender, EventArgs e)
        {
            this.BrowseForFolder();
        }
    
        void focusTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire only once.
            this.focusTimer.Stop();
            this.projectNameEditor.Focus();
        }

        void mainTabControl_SelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            // Selecting the Progress tab starts the actual DbServer copy; okButton_Click switches
            // to it after storing FolderPath and ProjectName.
            switch (e.Tab.Key)
            {
                case "CreateProject":
                    this.projectNameEditor.Focus();
                    break;
                case "Progress":
                    try
                    {
 
                        // The source project is saved before copying; a failed save or an
                        // exception cancels the dialog without starting the worker.
                        var proj = ProjectShell.GetShell(ProjectToCopy);
                        var result = proj.Save(this, SaveType.Auto, true, true, false); 
                        if (!result.Success)
                        {
                            this.DialogResult = DialogResult.Cancel;
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        DialogResult = DialogResult.Cancel;
                        return;
                    }

                    // The list order matters: backgroundWorker_DoWork reads the folder at index 0
                    // and the name at index 1.
                    var arguments = new ArrayList(5) { folderEditor.Text, projectNameEditor.Text };

                    this.backgroundWorker.RunWorkerAsync(arguments);
                    // The handler does not return until the worker finishes; DoEvents keeps the
                    // window pumping, so the progress and completion handlers run from inside this
                    // loop.
                    while (this.backgroundWorker.IsBusy)
                    {
                        Application.DoEvents();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs before the new tab is shown and sets its help context and title. On CreateProject
        /// the mode is copy, conversion (Garvetro 2 or legacy configuration) or new project. On
        /// Progress, OK and the title-bar buttons are removed and the detail title shows the save
        /// step, which mainTabControl_SelectedTabChanged performs first.
        /// </summary>
        void mainTabControl_SelectedTabChanging(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangingEventArgs e)
        {

            switch (e.Tab.Key)
            {
                case "CreateProject":
                    if (ProjectToCopy == null)
                    {
                        if (IsGarvetro2Project || LegacyDesktopProjectConfiguration != null)
                        {
                            this.helpBox.ShowHelp(HelpContext.ConvertDesktopProjectDialog, true);
                            titleLabel.Text = ControlTexts.CreateProjectDialog_titleLabel_ConvertC2Project;
                        }
                        else
                        {
                            this.helpBox.ShowHelp(HelpContext.CreateNewDesktopProjectDialog, true);
                            titleLabel.Text = ControlTexts.CreateProjectDialog_titleLabel_NewProject;
                        }
                    }
                    else
                    {
                        this.helpBox.ShowHelp(HelpContext.SaveProjectAsNewDesktopLocalProjectDialog, true);
                        titleLabel.Text = ControlTexts.CreateProjectDialog_titleLabel_SaveProjectAsNewDesktopLocalProject;
                    }
                    break;
                case "Progress":
                    this.helpBox.ShowHelp(HelpContext.SaveProjectAsNewDesktopLocalProjectDialog_Progress, true);
                    okButton.Visible = false;
                    this.ControlBox = false;
                    titleLabel.Text = ControlTexts.CreateProjectDialog_titleLabel_SaveProjectAsNewDesktopLocalProject_Progress;
                    progressDetailsTitleLabel.Text = ControlTexts.SaveProjectAsNewDesktopLocalProject_Progress_SaveProject;
                    break;
            }
            this.helpBox.Refresh();
        }

        void nameEditor_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Any typed character that is invalid in a file name, such as '?' or '/', is
            // swallowed, so the name can be used as a file name.
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                if (c == e.KeyChar)
                {
                    e.Handled = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Stores the editor values in FolderPath and ProjectName before branching, so both the
        /// caller and the copy paths read the same values. Without a project to copy the dialog
        /// simply closes with OK; otherwise the source's type selects the copy route.
        /// </summary>
        async void okButton_Click(object sender, EventArgs e)
        {
            var selectedKey = this.mainTabControl.SelectedTab.Key;
            switch (selectedKey)
            {
                case "CreateProject":
                    if (string.IsNullOrEmpty(projectNameEditor.Text) || string.IsNullOrEmpty(folderEditor.Text))
                    {
                        return;
                    }

                    this.FolderPath = folderEditor.Text;
                    this.ProjectName = projectNameEditor.Text;
                    if (ProjectToCopy == null)
                    {
                        this.DialogResult = DialogResult.OK;
                        break;
                    }

                    switch (ProjectToCopy.ProjectType)
                    {
                        case ProjectType.DbServer:
                            // Only switches tabs; the Progress tab's change handler saves the
                            // source and runs the background copy.
                            mainTabControl.SelectedTab = mainTabControl.Tabs["Progress"];
                            break;
                        case ProjectType.Sqlite:
                            try
                            {
                                var creationParameter = new ProjectCreationParameters();
                                creationParameter.ConnectionString = Path.Combine(folderEditor.Text, projectNameEditor.Text);

                                var projectTask = GenericProgressDialog.RunTask(this, ProjectToCopy.CreateDbServerToSqliteCopy, creationParameter);
                                // ConfigureAwait(true) resumes on the UI thread, which the message
                                // boxes, shell calls and DialogResult below need.
                                var projectConnectionString = await projectTask.ConfigureAwait(true);

                                if (openAfterSavingCheckBox.Checked)
                                {
                                    MessageBox.Show(this, Resources.Strings.CopyProject_Successful, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                                    // Make sure the StartForm will be display after closing the project
                                    if (Program.ProjectShells.Count == 1)
                                    {
                                        Program.ShowStartFormAfterLastProjectShellQuit = true;
                                    }

                                    // Load Project
                                    var shell = ProjectShell.GetShell(ProjectToCopy);
                                    shell.Close();
                                    if (!Program.ProjectShells.Any())
                                    {
                                        Program.StartForm.OpenProject(projectConnectionString);
                                    }
                                    else
                                    {
                                        var activeProjectShell = Program.ActiveProjectShell.PrimaryMainForm;
                                        Program.OpenProject(activeProjectShell, projectConnectionString, null, false);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(this, Resources.Strings.CopyProject_Successful2, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                   
                                }
                                DialogResult = DialogResult.OK;
                            }
                            catch (OperationCanceledException)
                            {
                                // A cancelled copy closes the dialog with OK rather than Cancel.
                                DialogResult = DialogResult.OK;
                            }
                            catch (Exception ex)
                            {
                                // Any other failure is shown and the dialog stays open with its
                                // fields intact, so the user can change them and press OK again.
                                MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            break;
                    }
                    break;
            }
        }

        void progressiveDisclosureLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clicking the link reveals the folder fields and opens the folder picker immediately.
            this.ShowHideDisclosingLabel(true, true);
            
        }

        #endregion
    }
}
