using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Shell
{
	// Joins ProjectShell.cs's handlers (auto-save tick, closing of a main window) to the shell's timer and windows, and holds
	// what they call that the shell lacks.
	partial class ProjectShell
	{
		/// <summary>The in-place editor of a knowledge item that is open over one of the project's windows, or null; it closes with the project.</summary>
		public Form KnowledgeItemInplaceEditor { get; set; }

		partial void InitializeAutoSave()
		{
			_autoSaveTimer.Tick += _autoSaveTimer_Tick;
			_autoSaveTimer.Start();
		}

		partial void AttachMainForm(MainForm mainForm)
		{
			mainForm.FormClosing += MainForm_Closing;
		}

		/// <summary>
		/// Windows or the session is ending, so no dialog may hold the closing up: the primary window's closing stops the auto-save,
		/// saves the project's changes and keeps the window's settings; a failure is only logged.
		/// </summary>
		void HandleSystemShutdown(object sender)
		{
			if (sender != _primaryMainForm) return;
			_autoSaveTimer.Stop();
			try
			{
				if (_project.IsDirty && !_project.IsSaving) Task.Run(() => _project.SaveAsync()).Wait();
				_primaryMainForm.SaveSettings();
			}
			catch (Exception exception)
			{
				Telemetry.TrackException(exception, SeverityLevel.Error, ExceptionFlow.Eat);
			}
		}
	}
}
