namespace ZenlaNia.Garvetro.Shell
{
	// Joins ProjectShell.cs's handlers (auto-save tick, closing of a main window) to the shell's timer and windows: left out of
	// the build with ProjectShell.cs (see the Remove lines in Garvetro.csproj).
	partial class ProjectShell
	{
		partial void InitializeAutoSave()
		{
			_autoSaveTimer.Tick += _autoSaveTimer_Tick;
			_autoSaveTimer.Start();
		}

		partial void AttachMainForm(MainForm mainForm)
		{
			mainForm.FormClosing += MainForm_Closing;
		}
	}
}
