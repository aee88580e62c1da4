using System;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Garvetro.Tests.Shell;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
	// Desktop engines, SQLite and the process's settings folder: these run alone (see SQLiteAlone).
	[Collection(nameof(Garvetro.Tests.Engine.SQLiteAlone))]
	public class ProjectDialogTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// Searches nested controls too; [0] throws when no control has the name, so a renamed
		/// control fails the test here.
		/// </summary>
		static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		// Each dialog runs on a UI thread of its own, whose message loop gets the work's continuations and the worker's reports.
		static void RunDialog<T>(Func<T> create, Action<T> test) where T : Form
		{
			ShellTest.OnUiThread(() =>
			{
				using (var dialog = create())
				{
					// Show and DoEvents let the dialog's Load and first layout run before the test
					// reads or changes its controls.
					dialog.Show();
					Application.DoEvents();
					test(dialog);
					dialog.Close();
				}
			});
		}

		// The program's engine, a desktop engine whose settings and user data folder are the test's.
		static void WithDesktopEngine(Action<GarvetroEngine, string> test)
		{
			// The inner using is disposed first, so the program's engine is given back before the
			// temporary project goes away.
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
				test(temp.Engine, temp.UserDataFolder);
		}

		[Fact]
		public void ConnectionTestToAServerThatIsNotThereFailsAndKeepsOkDisabled()
		{
			// No SQL Server runs here: the address is a port on this machine that nothing listens on.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			// Port 0 lets the system pick a free port; stopping the listener frees it, so the
			// connection is refused.
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			using (ShellTest.UseEngine(GarvetroEngine.CreateVolatileEngine()))
			{
				RunDialog(() => new DbServerConnectionDialog(null), dialog =>
				{
					// Connect Timeout bounds how long the failing connection may take.
					Find<Control>(dialog, "connectionStringEditor").Text = $"Data Source=127.0.0.1,{port};Initial Catalog=GarvetroDB;User ID=garvetro;Password=secret;Connect Timeout=5";

					// What the test button runs (the button shows the exception's message in a message box).
					var test = (Func<CancellationToken, Task>)Delegate.CreateDelegate(typeof(Func<CancellationToken, Task>), dialog, "TestConnectionAsync");
					// Binds the dialog's private method by name; this throws if its signature no
					// longer matches Func<CancellationToken, Task>.
					var task = test(CancellationToken.None);
					// Blocking on the task would stop this thread's message loop from running its
					// continuations, so the loop is pumped instead.
					ShellTest.PumpUntil(() => task.IsCompleted);
					Assert.True(task.IsFaulted);
					Assert.False(string.IsNullOrEmpty(task.Exception.GetBaseException().Message));

					// UpdateGui is private; it is called directly so the controls follow the
					// failed test before they are checked.
					typeof(DbServerConnectionDialog).GetMethod("UpdateGui", Private).Invoke(dialog, null);
					Assert.Equal(string.Empty, Find<Control>(dialog, "projectsEditor").Text);
					Assert.False(Find<Control>(dialog, "okButton").Enabled);
					Assert.False(Find<Control>(dialog, "testConnectionSucceededLabel").Visible);
				});
			}
		}

		[Fact]
		public void ConvertingAFolderTurnsAGarvetro3ProjectIntoAProjectInTheProjectsFolderAndReportsWhatItCannotConvert()
		{
			// A fresh folder per run, so no earlier run's projects are found.
			var root = Path.Combine(Path.GetTempPath(), "s001convert-" + Guid.NewGuid().ToString("N"));
			var legacyFolder = Path.Combine(root, "legacy", "Old");
			Directory.CreateDirectory(Path.Combine(legacyFolder, "GarvetroFiles"));
			File.WriteAllText(Path.Combine(legacyFolder, "GarvetroFiles", "paper.pdf"), "%PDF");
			var legacyFile = Path.Combine(legacyFolder, "Old.ctv3");
			using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = legacyFile }.ToString()))
			{
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandText = @"CREATE TABLE DBVersion (Version TEXT, ServiceRelease INTEGER); INSERT INTO DBVersion VALUES ('3.0.0.0', 0);
						CREATE TABLE ProjectSettings (Settings TEXT, BaseCtaSR INTEGER); INSERT INTO ProjectSettings VALUES ('<Settings><CacheId>old-cache</CacheId></Settings>', 3);
						CREATE TABLE Location (ID TEXT, Address TEXT, LocationType INTEGER, AddressInfo INTEGER); INSERT INTO Location VALUES ('0d6f3a52-6c1e-4f0e-8b1a-3f1d2c4b5a61', 'GarvetroFiles/paper.pdf', 2, 4);
						CREATE TABLE KnowledgeItem (ID TEXT, Address TEXT, KnowledgeItemType INTEGER, AddressInfo INTEGER);
						CREATE TABLE Reference (ID TEXT, CoverPath TEXT);";
					command.ExecuteNonQuery();
				}
			}
			// A Garvetro 4 project beside it: no converter here takes it.
			Directory.CreateDirectory(Path.Combine(root, "legacy", "Newer"));
			using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = Path.Combine(root, "legacy", "Newer", "Newer.ctv4") }.ToString()))
			{
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandText = "CREATE TABLE DBVersion (Version TEXT, ServiceRelease INTEGER); INSERT INTO DBVersion VALUES ('4.0.0.0', 0);";
					command.ExecuteNonQuery();
				}
			}
			// Pooled connections would keep the files open while the dialog reads and moves them.
			SQLiteConnection.ClearAllPools();

			WithDesktopEngine((engine, userData) =>
			{
				RunDialog(() => new ConvertProjectsDialog(), dialog =>
				{
					Find<Control>(dialog, "folderEditor").Text = Path.Combine(root, "legacy");
					Find<ZenlaNia.Controls.Button>(dialog, "okButton").PerformClick();

					// The dialog stays open with what was converted and what could not be.
					var infoLabel = Find<Label>(dialog, "infoLabel");
					// Disposal also ends the wait, so a dialog that closes instead of reporting
					// fails the next assertion rather than hanging. The Newer.ctv4 line is waited
					// for, then the Old.ctv3 line is checked.
					ShellTest.PumpUntil(() => dialog.IsDisposed || infoLabel.Text.Contains("Newer.ctv4:"));
					Assert.False(dialog.IsDisposed);
					Assert.Contains("Old.ctv3: converted into " + Path.Combine(userData, "Projects", "Old", "Old.ctv6"), infoLabel.Text);
				});
				// The project no converter takes leaves nothing behind in the projects folder.
				Assert.False(Directory.Exists(Path.Combine(userData, "Projects", "Newer")));

				var converted = Path.Combine(userData, "Projects", "Old", "Old.ctv6");
				Assert.True(File.Exists(converted));
				// The attachment from GarvetroFiles is copied into the project's "Garvetro
				// Attachments" folder.
				Assert.True(File.Exists(Path.Combine(userData, "Projects", "Old", "Garvetro Attachments", "paper.pdf")));
				using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = converted }.ToString()))
				{
					connection.Open();
					using (var command = connection.CreateCommand())
					{
						command.CommandText = "SELECT Version FROM DBVersion";
						// The converted file carries the engine's current database version.
						Assert.Equal(GarvetroEngine.DBVersion.ToString(), (string)command.ExecuteScalar());
					}
				}
			});
		}

		[Fact]
		public void CopyOfAProjectByTheDialogsWorkerGoesThroughATemporaryFileStepByStep()
		{
			WithDesktopEngine((engine, userData) =>
			{
				var projects = engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.DefaultProjectFolder);
				var file = engine.Projects.CreateProjectFolders(new DirectoryInfo(projects), "Thesis");
				// Run on the thread pool and waited on with Result, so the async work's
				// continuations never need this thread.
				var project = Task.Run(() => engine.Projects.AddAsync(new ProjectCreationOptions { ProjectType = ProjectType.DesktopSQLite, ConnectionString = file, ProjectName = "Thesis" })).Result;

				// The create-project dialog's background worker (used for a DB-server project).
				var steps = new System.Collections.Generic.List<CopyProjectProgressStep>();
				// Without WorkerReportsProgress, ReportProgress throws InvalidOperationException.
				var worker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };
				worker.ProgressChanged += (s, e) => { if (e.UserState is CopyProjectProgressStep step) steps.Add(step); };
				// The copy's file takes the name of its folder: "Thesis 2" gives "Thesis 2.ctv6".
				Assert.Equal(Path.Combine(projects, "Thesis 2", "Thesis 2.ctv6"), project.CreateCopy(new ProjectCreationParameters { ConnectionString = Path.Combine(projects, "Thesis 2") }, worker));
				// Order matters: folders first, then a temporary copy, then the move into place.
				Assert.Equal(new[] { CopyProjectProgressStep.CreatingProjectFolders, CopyProjectProgressStep.CopyingProjectTemporarily, CopyProjectProgressStep.CopyingProjectMoving }, steps.ToArray());
				Assert.True(File.Exists(Path.Combine(projects, "Thesis 2", "Thesis 2.ctv6")));
			});
		}

		[Fact]
		public void ConvertingTheDefaultFolderWithNoLegacyProjectsSaysSoAndTheDialogCanBeClosed()
		{
			RunDialog(() => new ConvertProjectsDialog(), dialog =>
			{
				// The default folder (Garvetro\Projects in the documents folder) does not exist here.
				Find<ZenlaNia.Controls.Button>(dialog, "okButton").PerformClick();

				var infoLabel = Find<Label>(dialog, "infoLabel");
				// Disposal also ends the wait, so a dialog that closes at once fails the assertion
				// instead of hanging.
				ShellTest.PumpUntil(() => infoLabel.Text.Length > 0 || dialog.IsDisposed);
				Assert.Equal($"No projects of earlier versions were found in {Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Garvetro", "Projects")}.", infoLabel.Text);

				// Escape (the dialog's cancel button, now on the report's page) closes it.
				var close = (Button)dialog.CancelButton;
				Assert.True(close.Visible);
				close.PerformClick();
				// The dialog was shown modeless, so closing it disposes it.
				ShellTest.PumpUntil(() => dialog.IsDisposed);
			});
		}
	}
}
