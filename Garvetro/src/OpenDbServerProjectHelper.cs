/*
 * Opens a SQL Server project from a connection string or a ready configuration, then shows it in a
 * main form. Open asks for a connection string when none is set and fills in missing credentials,
 * either from the known-project list or from login dialogs. It then builds a
 * DesktopProjectConfiguration and checks that it is ready to open. If the project is already
 * loaded, Open reuses that project's shell; otherwise it runs Load inside a progress dialog. Load
 * sets Project and ProjectShell, which Open reads afterwards, and exceptions from loading and
 * showing the form are logged and shown to the user.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Gibraltar.Agent;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Collections;
using ZenlaNia.Controls;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
    /// <summary>
    /// Each instance opens one project: callers set ConnectionString or
    /// DesktopProjectConfiguration, or neither, before awaiting Open.
    /// </summary>
    internal class OpenDbServerProjectHelper
    {
        #region Constructors



        /// <summary>
        /// The owner is the parent of every dialog and message box that Open shows, and its
        /// ProductName is used as their caption.
        /// </summary>
        internal OpenDbServerProjectHelper(FormBase dialogOwner)
        {
            DialogOwner = dialogOwner;
        }

        #endregion

        #region Properties



        /// <summary>
        /// If this is set before Open, the connection dialog is skipped. When credentials are
        /// restored or entered, Open replaces it with the rebuilt string.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// If this is set before Open, all connection-string and credential handling is skipped and
        /// Open goes straight to the readiness check.
        /// </summary>
        public DesktopProjectConfiguration DesktopProjectConfiguration { get; set; }

        public FormBase DialogOwner { get; private set; }

        /// <summary>
        /// This is null after Open if the user cancelled, the checks failed, or the project was
        /// closed for lacking permission.
        /// </summary>
        public Project Project { get; private set; }

        public ProjectShell ProjectShell { get; private set; }

        #endregion

        #region Methods



        /// <summary>
        /// Runs under GenericProgressDialog.RunTask, which supplies the progress sink and
        /// cancellation token. The outcome is passed back to Open through the Project and
        /// ProjectShell properties rather than a return value.
        /// </summary>
        private async Task Load(IProgress<PercentageAndTextProgressInfo> progress, CancellationToken token)
        {
            Project = await Program.Engine.Projects.OpenAsync(DesktopProjectConfiguration, progress, token);

            // A project with no resolved permission is closed and Project is set to null, which is
            // the signal for Open to stop after the dialog returns.
            if (Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.None)
            {
                Project.Close();
                Project = null;
                return;
            }

            // SortOrder
            if (Project.References.AutoSort == false)
            {
                Project.References.SuspendNotification();
                // The comparer is built from the user's saved sort order before AutoSort is
                // enabled, so the automatic sort uses that order.
                Project.References.Comparer = new PropertyComparer<Reference>(Project.ProjectUserSettings.SortOrder);
                Project.References.AutoSort = true;
                Project.References.ResumeNotification(false);
            }

            // Calculate an initial reference string to have a noticable amount of waiting during opening the progress dialog
            if (Project.References.Any()) Project.References[0].ToString(TextFormat.Style);
            else
            {
                var citationStyle = Project.ProjectUserSettings.CitationStyle;
            }

            // Create associated shell
            ProjectShell = Program.CreateShell(Project, false);
            // The final report sets the progress dialog to 100 percent once the shell exists.
            progress.Report(new PercentageAndTextProgressInfo { Percentage = 100 });
        }

        /// <summary>
        /// Returns quietly whenever the user cancels a dialog or a check fails. The caller can tell
        /// whether a project was opened only by checking Project afterwards.
        /// </summary>
        internal async Task Open()
        {
            if (DesktopProjectConfiguration == null)
            {
                if (string.IsNullOrEmpty(ConnectionString))
                {
                    using (var dialog = new OpenDbServerProjectDialog(DialogOwner))
                    {
                        // Cancelling here leaves ConnectionString empty and
                        // DesktopProjectConfiguration null.
                        if (dialog.ShowDialog(DialogOwner) != DialogResult.OK) return;
                        ConnectionString = dialog.ConnectionString;
                    }
                }

                var builder = new SqlCSBuilder(ConnectionString);

                // Restore password from known project list when for user with password is masked or user is domain user (impersonate)
                if (builder.Impersonate || builder.IsPasswordMasked)
                {
                    // Saved projects are matched by connection identifier, ignoring case, and only
                    // the first match is used.
                    var knowProject = Program.Engine.Settings.General.KnownProjects.Where(item => item.ConnectionIdentifier.Equals(builder.Identifier, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    var passwordAlreadyAdded = false;
                    if (knowProject != null)
                    {
                        var kbuilder = new SqlCSBuilder(knowProject.ConnectionString);
                        // Stored credentials are taken only when the saved string holds a real
                        // password; an empty or masked one falls through to the login dialogs.
                        if (!string.IsNullOrEmpty(kbuilder.Password) && !kbuilder.IsPasswordMasked)
                        {
                            builder.UserID = kbuilder.UserID;
                            builder.Password = kbuilder.Password;
                            passwordAlreadyAdded = true;
                        }
                    }
                    if (!passwordAlreadyAdded)
                    {
                        //Domain
                        if (builder.Impersonate)
                        {
                            using (var dialog = new LoginDialogWithImpersonation(DialogOwner, builder.ToString()))
                            {
                                if (dialog.ShowDialog(DialogOwner) != DialogResult.OK)
                                {
                                    return;
                                }
                                // Domain and user name are joined with a backslash, so domain DOM
                                // and user name bob give the UserID DOM\bob.
                                builder.UserID = dialog.Domain + @"\" + dialog.UserName;
                                builder.Password = dialog.Password;
                            }
                        }
                        else if (builder.IsPasswordMasked)
                        {
                            using (var dialog = new LoginDialog(DialogOwner))
                            {
                                if (dialog.ShowDialog(DialogOwner) != DialogResult.OK) return;
                                builder.UserID = dialog.UserName;
                                builder.Password = dialog.Password;
                            }
                        }
                    }
                    // The string is rebuilt with PasswordHandling.Store, so the credentials just
                    // resolved go into the new configuration.
                    ConnectionString = builder.ToString(true, PasswordHandling.Store);
                }

                DesktopProjectConfiguration = new DesktopProjectConfiguration(Program.Engine, ProjectType.SqlServer, ConnectionString);
            }

            // Check project for prerequisites
            if (!DesktopProjectConfiguration.IsReadyToOpen)
            {
                // A project is offered for removal from the known list only when the server
                // answered, the project does not exist, and the project is listed as known. Every
                // other failure ends in the generic error box below.
                if (DesktopProjectConfiguration.SqlServerProjectInfo.SqlServerInfo.Success)
                {
                    if (!DesktopProjectConfiguration.SqlServerProjectInfo.Exists)
                    {
                        if (Program.Engine.Settings.General.KnownProjects.Any(kp => kp.ConnectionIdentifier.Equals(DesktopProjectConfiguration.ConnectionIdentifier, StringComparison.OrdinalIgnoreCase)))
                        {
                            var result = MessageBox.Show
                            (
                                DialogOwner,
                                Strings.SqlServerInfo_ProjectCouldNotBeFound_RemoveFromKnownProjects.FormatString
                                (
                                    DesktopProjectConfiguration.SqlServerProjectInfo.Schema
                                ),
                                DialogOwner.ProductName,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Information
                            );
                            if (result == DialogResult.Yes) Program.Engine.Settings.General.KnownProjects.Remove(DesktopProjectConfiguration.ConnectionIdentifier);
                            // This returns whatever the user answers, so the generic error box is
                            // not shown as well.
                            return;
                        }
                    }
                }

                MessageBox.Show
                (
                    DialogOwner,
                    DesktopProjectConfiguration.ErrorMessage,
                    DialogOwner.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );

                return;
            }

            // Check if project is already loaded
            if (Program.Engine.Projects.IsLoaded(DesktopProjectConfiguration))
            {
                // First throws if no loaded project matches both the multi-user instance and the
                // connection identifier (compared ignoring case).
                Project = Program.Engine.Projects.First(item => item.DesktopProjectConfiguration.MultiUserInstance == DesktopProjectConfiguration.MultiUserInstance &&
                    string.Equals(item.DesktopProjectConfiguration.ConnectionIdentifier, DesktopProjectConfiguration.ConnectionIdentifier, StringComparison.OrdinalIgnoreCase));

                ProjectShell = Program.ProjectShells.FirstOrDefault(item => item.Project == Project);

                // A loaded project may have no shell; in that case one is created. Otherwise the
                // existing shell's primary main form is activated instead of opening a second
                // window.
                if (ProjectShell == null) ProjectShell = Program.CreateShell(Project);
                else Program.ActivateForm(ProjectShell.PrimaryMainForm);

                return;
            }

            try
            {
                await GenericProgressDialog.RunTask(DialogOwner, Load);
                // A null Project here means Load closed the project for lacking permission, so no
                // form is created.
                if (Project == null) return;

                var mainForm = new MainForm();
                // The new form is registered with the shell, given the shell, and shown, in that
                // order.
                ProjectShell.RegisterAsyncMainForm(mainForm);

                mainForm.SetProjectShell(ProjectShell);
                mainForm.Show();

                // Bring database selection form to front so that its actions remain visible
                if (DialogOwner != null && DialogOwner is StartForm) DialogOwner.BringToFront();

                // Permissions are reported only after the main form is shown, so that form is
                // available to Program.CommunicatePermissions.
                Program.CommunicatePermissions(DesktopProjectConfiguration, mainForm);
            }
            catch (ProjectDatabaseInconsistencyException ex)
            {
                Log.Error(ex, "", ex.Message, null);
                // Repair is offered only when the Log command-line switch is set, and No is the
                // default button. In every other case only the exception message is shown.
                if (CommandLineArgs.Log)
                {
                    var projectName = DesktopProjectConfiguration.Project.Name;
                    var message = string.Format(ZenlaNia.Resources.Strings.RepairIntegrity_UserMessage, projectName);
                    var result = MessageBox.Show(DialogOwner, message, DialogOwner.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (result != DialogResult.Yes) return;
                    // The repair runs outside the try block's handlers, so an exception thrown by
                    // it propagates to the caller of Open.
                    DatabaseTool.RepairDataInconsistency(DesktopProjectConfiguration);
                    message = string.Format(ZenlaNia.Resources.Strings.RepairIntegrity_UserMessage_DBServer_Finished, projectName);
                    MessageBox.Show(DialogOwner, message, DialogOwner.ProductName, MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show(DialogOwner, ex.Message, DialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and shown as a warning, and Project or ProjectShell
                // may already have been set by Load.
                Log.Error(ex, "", ex.Message, null);
                MessageBox.Show(DialogOwner, ex.Message, DialogOwner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion
    }
}
