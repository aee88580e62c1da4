using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The windows of one open project: its main windows (the first is <see cref="PrimaryMainForm"/>) and the forms opened from
	/// them. When the primary window closes, the project's forms close, the project is closed and <see cref="Closed"/> tells the
	/// program.
	/// </summary>
	public sealed partial class ProjectShell : IDisposable
	{
		Project _project;
		MainForm _primaryMainForm;
		readonly List<MainForm> _mainForms = new List<MainForm>();
		readonly List<Form> _openForms = new List<Form>();
		internal readonly List<MainForm> _previewFullScreenForms = new List<MainForm>();
		readonly Timer _autoSaveTimer;
		DateTime _lastSaveWarningMessage = DateTime.MinValue;
		bool _isDisposed;

		internal ProjectShell(Project project)
		{
			_project = project ?? throw new ArgumentNullException(nameof(project));
			_autoSaveTimer = new Timer { Interval = 60000 };
			InitializeAutoSave();
		}

		partial void InitializeAutoSave();

		#region Properties

		public Project Project => _project;

		/// <summary>The project's first main window; closing it closes the project.</summary>
		public MainForm PrimaryMainForm => _primaryMainForm;

		/// <summary>The project's open main windows.</summary>
		public IReadOnlyList<MainForm> MainForms => _mainForms;

		/// <summary>True while the project's forms are being closed with its primary window.</summary>
		public bool Closing { get; private set; }

		/// <summary>Set when a form refused to close while <see cref="Closing"/>; the primary window then stays open.</summary>
		public bool ClosingCancelled { get; set; }

		/// <summary>Whether a backup is made as the primary window closes (local projects).</summary>
		public bool CreateBackup { get; set; }

		/// <summary>Raised after the primary window has closed and the project is closed.</summary>
		public event EventHandler Closed;

		#endregion

		#region Windows

		/// <summary>The shell that shows <paramref name="project"/>, or null.</summary>
		public static ProjectShell GetShell(Project project) => project == null ? null : Program.ProjectShells.FirstOrDefault(shell => shell.Project == project);

		/// <summary>Opens the project's main window.</summary>
		internal void Show()
		{
			var mainForm = new MainForm();
			RegisterAsyncMainForm(mainForm);
			mainForm.SetProjectShell(this);
			mainForm.Show();
		}

		/// <summary>
		/// Makes a main window one of this project's (the first becomes the primary window). The caller gives it the shell
		/// (<see cref="MainForm.SetProjectShell"/>) and shows it.
		/// </summary>
		public void RegisterAsyncMainForm(MainForm mainForm)
		{
			if (_mainForms.Contains(mainForm)) return;
			_mainForms.Add(mainForm);
			if (_primaryMainForm == null) _primaryMainForm = mainForm;
			AttachMainForm(mainForm);
			mainForm.FormClosed += MainForm_FormClosed;
			mainForm.Shown += (sender, e) => RefreshWindowLists();
		}

		partial void AttachMainForm(MainForm mainForm);

		/// <summary>Closes the project: its primary window, and with it the other windows.</summary>
		public void Close()
		{
			if (_primaryMainForm != null && !_primaryMainForm.IsDisposed) _primaryMainForm.Close();
		}

		internal void RegisterForm(Form form)
		{
			if (form is MainForm || _openForms.Contains(form)) return;
			_openForms.Add(form);
			RefreshWindowLists();
		}

		internal void UnregisterForm(Form form)
		{
			if (_openForms.Remove(form) && !Closing) RefreshWindowLists();
		}

		void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			var mainForm = (MainForm)sender;
			_mainForms.Remove(mainForm);
			_previewFullScreenForms.Remove(mainForm);
			if (mainForm != _primaryMainForm)
			{
				RefreshWindowLists();
				return;
			}

			// The project's other main windows go with the primary one (its closing, MainForm_Closing, closed them before it saved; one still open closes here).
			foreach (var other in _mainForms.ToArray())
				if (!other.IsDisposed) other.Close();

			Dispose();
			Closed?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		/// <summary>
		/// Moves a file of the project (e.g. an attachment that nothing uses any more) into the project's recycle bin folder, in
		/// the background. With <paramref name="showErrorMessage"/> a failed move is shown to the user; the failed task stays in
		/// the list of background tasks either way (closing the project asks about it).
		/// </summary>
		public async void MoveFileToRecycleBin(string path, bool showErrorMessage)
		{
			var task = new MoveFileToRecycleBinTask(_project, path);
			task.Start();
			try
			{
				await task.AwaitBackgroundTask();
			}
			catch (Exception) when (task.IsFaulted)
			{
				if (showErrorMessage) Program.ShowBackgroundTaskErrorDialog(task);
			}
		}

		public void Dispose()
		{
			if (_isDisposed) return;
			_isDisposed = true;
			_autoSaveTimer.Stop();
			_autoSaveTimer.Dispose();
			CloseProject();
			_primaryMainForm = null;
		}

		/// <summary>Closes the project in the engine, or disposes it where no engine is started.</summary>
		void CloseProject()
		{
			var closed = false;
			CloseProjectInEngine(ref closed);
			if (!closed && !_project.IsDisposed) _project.Dispose();
		}

		partial void CloseProjectInEngine(ref bool closed);
	}
}
