using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The desktop program: starts the engine, loads the Shell's settings, shows the start form and keeps the list of open
	/// project windows (<see cref="ProjectShells"/>). The program ends when the start form is closed with no project open, or when
	/// the last project window closes and the start form is not to come back.
	/// </summary>
	public static partial class Program
	{
		static readonly List<ProjectShell> _projectShells = new List<ProjectShell>();
		static readonly List<Form> _suspendedForms = new List<Form>();
		static int _suspendUserInteractionCount;

		[STAThread]
		static int Main(string[] args)
		{
			// The local telemetry log (the appSetting Log4NetConfigFileName names its file, next to the program).
			System.Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			ZenlaNia.ApplicationInsights.DesktopTelemetryClient.Initialize();

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.ThreadException += (sender, e) => ShowUnhandledException(e.Exception);

			Settings = ShellSettings.Load(ShellSettings.DefaultFilePath);
			var engineError = StartEngine();
			if (engineError != null)
			{
				MessageBox.Show(engineError, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}
			StartPickerBridge();

			try
			{
				ShowStartForm();
				Application.Run();
			}
			finally
			{
				StopPickerBridge();
				Settings.Save();
				StopEngine();
			}
			return 0;
		}

		#region Properties

		/// <summary>The Shell's own settings (windows, backup, attachments, warnings...), kept in the user's settings folder.</summary>
		public static ShellSettings Settings { get; internal set; }

		/// <summary>
		/// The word processor or TeX editor that placeholders and knowledge items are inserted into. No setting of the engine
		/// or the Shell chooses it yet, so it is Word, the editor <see cref="Citations.AddressableTextEditor"/> assumes too.
		/// </summary>
		public static Citations.AddressableTextEditor PreferredTextEditor { get; internal set; } = Citations.AddressableTextEditor.Word;

		/// <summary>The project windows that are open, in the order they were opened.</summary>
		public static IReadOnlyList<ProjectShell> ProjectShells => _projectShells;

		/// <summary>The shell of the active window, else the one opened last.</summary>
		public static ProjectShell ActiveProjectShell => (Form.ActiveForm as ProjectShellForm)?.ProjectShell ?? _projectShells.LastOrDefault();

		/// <summary>The active form of a project, else the project window of <see cref="ActiveProjectShell"/>.</summary>
		public static ProjectShellForm ActiveProjectShellForm => Form.ActiveForm as ProjectShellForm ?? ActiveProjectShell?.PrimaryMainForm;

		/// <summary>The start form (known projects, new project, open project). It is hidden while a project window is open.</summary>
		public static StartForm StartForm { get; private set; }

		/// <summary>The open citation style editor window, or null; closing a project window closes it (saving its style if the user wants).</summary>
		public static StyleEditor.CitationStyleEditor CitationStyleEditor { get; internal set; }

		/// <summary>Whether closing a project window asks about the backup (see <see cref="ValidateBackupOptions"/>).</summary>
		public static bool AskForQuit { get; set; } = true;

		/// <summary>Whether the start form comes back when the last project window closes; otherwise the program ends.</summary>
		public static bool ShowStartFormAfterLastProjectShellQuit { get; set; }

		/// <summary>The program's version with hyphens for dots (e.g. 6-4-0-0), as used in folder names.</summary>
		public static string VersionHyphenated => Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace('.', '-');

		/// <summary>The documents folder of former versions (My Documents\Garvetro), if it exists; its Projects folder holds legacy projects.</summary>
		public static string LegacyMyDocumentsPath
		{
			get
			{
				var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Garvetro");
				return Directory.Exists(path) ? path : null;
			}
		}

		/// <summary>The program's update (see <see cref="CheckForGarvetroUpdate"/>).</summary>
		public static Update.GarvetroUpdate GarvetroUpdate { get; } = new Update.GarvetroUpdate();

		#endregion

		#region Start form and project windows

		static void ShowStartForm()
		{
			if (StartForm == null || StartForm.IsDisposed)
			{
				StartForm = new StartForm();
				StartForm.FormClosed += (sender, e) =>
				{
					StartForm = null;
					if (_projectShells.Count == 0) Application.ExitThread();
				};
			}
			StartForm.Show();
			ActivateForm(StartForm);
		}

		/// <summary>Creates the window of an open project and, unless <paramref name="show"/> is false, shows it.</summary>
		public static ProjectShell CreateShell(Project project, bool show = true)
		{
			var shell = new ProjectShell(project);
			_projectShells.Add(shell);
			shell.Closed += ProjectShell_Closed;
			if (show) shell.Show();
			StartForm?.Hide();
			return shell;
		}

		static void ProjectShell_Closed(object sender, EventArgs e)
		{
			var shell = (ProjectShell)sender;
			_projectShells.Remove(shell);
			if (_projectShells.Count > 0 || FormBase.SystemShutdown) return;
			if (ShowStartFormAfterLastProjectShellQuit)
			{
				// The choice holds for this close; the next last window quits unless asked again.
				ShowStartFormAfterLastProjectShellQuit = false;
				ShowStartForm();
			}
			else
			{
				StartForm?.Close();
				Application.ExitThread();
			}
		}

		/// <summary>Brings a shown form to the front (restored if minimized) and gives it the focus; a form not shown (e.g. a closed dialog) is left as it is.</summary>
		public static void ActivateForm(Form form)
		{
			if (form == null || form.IsDisposed || !form.Visible) return;
			if (form.WindowState == FormWindowState.Minimized) form.WindowState = FormWindowState.Normal;
			form.BringToFront();
			form.Activate();
		}

		/// <summary>
		/// Keeps the user from working in the program's windows (or in <paramref name="form"/> only) while a long action runs,
		/// with a wait cursor. Calls nest; each is ended by <see cref="ResumeUserInteraction"/>.
		/// </summary>
		public static void SuspendUserInteraction(Form form = null)
		{
			if (_suspendUserInteractionCount++ == 0)
			{
				IEnumerable<Form> forms = form != null ? new[] { form } : Application.OpenForms.Cast<Form>().ToArray();
				foreach (var f in forms.Where(f => f.Enabled))
				{
					f.Enabled = false;
					_suspendedForms.Add(f);
				}
			}
			Cursor.Current = Cursors.WaitCursor;
		}

		public static void ResumeUserInteraction()
		{
			if (_suspendUserInteractionCount == 0) return;
			if (--_suspendUserInteractionCount > 0) return;
			foreach (var f in _suspendedForms.Where(f => !f.IsDisposed))
				f.Enabled = true;
			_suspendedForms.Clear();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>A part of the settings changed (e.g. the task filters): the Shell's settings are saved.</summary>
		public static void OnSettingsChanged(object sender, string settingName)
		{
			Settings?.Save();
		}

		/// <summary>
		/// Checks for a newer version of the program. With <paramref name="showResult"/> (the user asked) the outcome is shown,
		/// also when there is nothing new; <paramref name="showError"/> false keeps a failed check quiet.
		/// </summary>
		public static void CheckForGarvetroUpdate(Form owner, bool showResult, bool showError = true)
		{
			var state = GarvetroUpdate.Check();
			if (showResult && showError && state == Update.UpdateInfoState.ServiceUnavailable)
				MessageBox.Show(owner, "The update service cannot be reached.", owner?.ProductName ?? Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>Shows why a background task failed (its error code and message); with no task, the failures of all faulted tasks.</summary>
		public static void ShowBackgroundTaskErrorDialog(BackgroundTask task)
		{
			var tasks = task != null ? new[] { task } : new BackgroundTaskCollection().Where(item => item.IsFaulted).ToArray();
			if (tasks.Length == 0) return;
			var owner = ActiveProjectShellForm ?? (Form)StartForm;
			using (var messageBox = new GarvetroMessageBox(owner))
			{
				messageBox.Icon = MessageBoxIcon.Error;
				messageBox.HideCancelButton();
				messageBox.Description = string.Join(System.Environment.NewLine, tasks.Select(item => item.LongName + ": " + (item.ErrorInfo?.ToString() ?? item.Task?.Exception?.GetBaseException().Message)));
				messageBox.ShowDialog(owner);
			}
		}

		/// <summary>Shows the background tasks that still wait or run.</summary>
		public static void ShowBackgroundTasksDialog()
		{
			var tasks = new BackgroundTaskCollection().Where(item => item.IsRunningOrPending && !item.Hidden).ToArray();
			var owner = ActiveProjectShellForm ?? (Form)StartForm;
			using (var messageBox = new GarvetroMessageBox(owner))
			{
				messageBox.Icon = MessageBoxIcon.Information;
				messageBox.HideCancelButton();
				messageBox.Description = tasks.Length == 0 ? "No background tasks are running." : string.Join(System.Environment.NewLine, tasks.Select(item => item.LongName + (item.IsRunning ? "" : " (waiting)")));
				messageBox.ShowDialog(owner);
			}
		}

		static void ShowUnhandledException(Exception exception)
		{
			ZenlaNia.ApplicationInsights.Telemetry.TrackException(exception, ZenlaNia.ApplicationInsights.SeverityLevel.Error);
			MessageBox.Show(ActiveProjectShellForm ?? (Form)StartForm, exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion

		#region Backup

		/// <summary>
		/// Checks the backup folder before a project window closes with a backup. A folder that exists and takes files gives
		/// <see cref="DialogResult.OK"/>. Otherwise the user is asked: Yes picks another folder (OK once it is valid), No closes
		/// without a backup (<see cref="DialogResult.Abort"/>), Cancel keeps the window open (<see cref="DialogResult.Cancel"/>).
		/// </summary>
		public static DialogResult ValidateBackupOptions(ProjectShellForm form)
		{
			while (true)
			{
				var error = Backup.GarvetroBackup.ValidateFolder(Settings.Backup.FolderPath);
				if (error == Backup.BackupWorkerErrorCodes.None) return DialogResult.OK;

				var message = error == Backup.BackupWorkerErrorCodes.InvalidPath ? Strings.BackupFolderPath_SelectedPathIsInvalid : Strings.BackupFolderPath_NoWritePermissionInSelectedFolder;
				var answer = AskBackupFolder(form, message);
				if (answer == DialogResult.No) return DialogResult.Abort;
				if (answer != DialogResult.Yes) return DialogResult.Cancel;

				using (var dialog = new FolderBrowserDialog { SelectedPath = Settings.Backup.FolderPath ?? string.Empty })
				{
					if (dialog.ShowDialog(form) != DialogResult.OK) return DialogResult.Cancel;
					Settings.Backup.FolderPath = dialog.SelectedPath;
				}
			}
		}

		/// <summary>Asks what to do about an unusable backup folder (Yes: choose another, No: no backup, Cancel); tests replace it.</summary>
		internal static Func<ProjectShellForm, string, DialogResult> AskBackupFolder = (form, message) =>
			MessageBox.Show(form, message, form?.ProductName ?? Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

		#endregion

		#region Engine and picker bridge (their own files, as their parts build)

		internal static string StartEngine()
		{
			string error = null;
			CreateEngine(ref error);
			return error;
		}

		static partial void CreateEngine(ref string error);

		internal static void StopEngine() => DisposeEngine();

		static partial void DisposeEngine();

		/// <summary>Opens a local project (its file path) or a server project (its connection identifier) into a new project window.</summary>
		public static void OpenProject(Form owner, string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString)) return;
			var started = false;
			OpenProjectInEngine(owner, connectionString, ref started);
			if (!started) MessageBox.Show(owner, "The project cannot be opened: the engine is not started.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		static partial void OpenProjectInEngine(Form owner, string connectionString, ref bool started);

		static void StartPickerBridge() => InitializePickerBridge();

		static partial void InitializePickerBridge();

		static void StopPickerBridge() => ClosePickerBridge();

		static partial void ClosePickerBridge();

		#endregion
	}
}
