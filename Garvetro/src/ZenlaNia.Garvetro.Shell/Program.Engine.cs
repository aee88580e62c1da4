using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Resources;

namespace ZenlaNia.Garvetro.Shell
{
	// The program's part that needs the engine (004 GarvetroEngine).
	public static partial class Program
	{
		/// <summary>The desktop engine: settings, projects, background tasks.</summary>
		public static GarvetroEngine Engine { get; private set; }

		static partial void CreateEngine(ref string error)
		{
			try
			{
				var configuration = new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop);
				// The engine starts off the UI thread, before the message loop runs.
				Engine = Task.Run(() => GarvetroEngine.CreateDesktopEngineAsync(configuration, CancellationToken.None)).GetAwaiter().GetResult();
				DesktopTelemetryClient.Instance?.SetGlobalScope(Engine.Settings.UI.TelemetryScope);
			}
			catch (Exception exception)
			{
				Telemetry.TrackException(exception, SeverityLevel.Error);
				error = exception.Message;
			}
		}

		static partial void DisposeEngine()
		{
			// The engine's settings (the known projects, the chosen resolver...) are written when the program ends.
			try
			{
				if (Engine != null) Task.Run(() => Engine.Settings.SaveAsync()).GetAwaiter().GetResult();
			}
			catch (Exception exception)
			{
				Telemetry.TrackException(exception, SeverityLevel.Error);
			}
			Engine?.Dispose();
			Engine = null;
		}

		static partial void OpenProjectInEngine(Form owner, string connectionString, ref bool started)
		{
			if (Engine == null) return;
			started = true;
			OpenProject(owner, connectionString, null, false);
		}

		/// <summary>
		/// Opens a local project (its file path) into a project window, or shows the window where it is open already.
		/// <paramref name="desktopProjectConfiguration"/>, where given, is used instead of reading the file's configuration;
		/// with <paramref name="activateOwner"/> the owner (e.g. the start form) comes back to the front afterwards.
		/// A DB-server project (its configuration, or a known project's connection identifier or string) opens through
		/// <see cref="OpenDbServerProjectHelper"/>.
		/// </summary>
		public static async void OpenProject(Form owner, string connectionString, DesktopProjectConfiguration desktopProjectConfiguration, bool activateOwner)
		{
			try
			{
				var knownDbServerProject = desktopProjectConfiguration != null ? null : Engine.Settings.General.KnownProjects.FirstOrDefault(knownProject => knownProject.ProjectType == ProjectType.DesktopSqlServer
					&& (string.Equals(knownProject.ConnectionIdentifier, connectionString, StringComparison.OrdinalIgnoreCase) || knownProject.ConnectionString == connectionString));
				if (knownDbServerProject != null || desktopProjectConfiguration?.ProjectType == ProjectType.DesktopSqlServer)
				{
					await new OpenDbServerProjectHelper(owner as ZenlaNia.Controls.FormBase) { ConnectionString = knownDbServerProject?.ConnectionString, DesktopProjectConfiguration = desktopProjectConfiguration }.Open();
					return;
				}

				var configuration = desktopProjectConfiguration ?? await DesktopProjectConfiguration.OpenAsync(Engine, connectionString);
				if (Engine.Projects.IsLoaded(configuration))
				{
					var project = Engine.Projects[configuration];
					var shell = ProjectShells.FirstOrDefault(item => item.Project == project) ?? CreateShell(project);
					ActivateForm(shell.PrimaryMainForm);
					return;
				}

				// A file that can't be opened (not found, not a project, locked) is reported with the reason that its configuration knows.
				if (!await configuration.IsReadyToOpenAsync())
				{
					MessageBox.Show(owner, configuration.ErrorMessage, owner?.ProductName ?? Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				var opened = await GenericProgressDialog.RunTask(owner, (progress, cancellationToken) => Engine.Projects.OpenAsync(configuration, progress, cancellationToken));
				CreateShell(opened);
				if (activateOwner) owner?.BringToFront();
			}
			catch (Exception exception) when (!(exception is OutOfMemoryException))
			{
				Telemetry.TrackException(exception, SeverityLevel.Warning);
				MessageBox.Show(owner, exception.Message, owner?.ProductName ?? Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>Tells the user of a project that may only be read that changes can't be saved.</summary>
		public static void CommunicatePermissions(DesktopProjectConfiguration desktopProjectConfiguration, MainForm mainForm)
		{
			if (desktopProjectConfiguration?.Permissions?.PermissionResolved == ProjectPermissionResolved.ReadOnly)
				MessageBox.Show(mainForm, "You may read this project but not change it.", mainForm.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}

	partial class ProjectShell
	{
		partial void CloseProjectInEngine(ref bool closed)
		{
			if (Program.Engine == null || _project.IsDisposed) return;
			_project.Close();
			closed = true;
		}
	}
}
