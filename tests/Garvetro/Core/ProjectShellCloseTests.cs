using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ProjectShellCloseTests
	{
		// A new local project in a folder of its own, opened (on the test's UI thread) into its window.
		static ProjectShell OpenShell(string folder, out Project project)
		{
			var path = Path.Combine(folder, "Local.ctv6");
			ShellTest.Pump(SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Local" }, CancellationToken.None));
			project = ShellTest.Pump(Garvetro.Tests.Persistence.LocalProject.OpenAsync(path));
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			Program.Settings.Backup.FolderPath = Path.Combine(folder, "Backup");
			return Program.CreateShell(project);
		}

		static void CloseAll()
		{
			foreach (var open in Program.ProjectShells.ToArray()) open.Close();
			Program.ShowStartFormAfterLastProjectShellQuit = false;
			Program.StartForm?.Close();
			System.Data.SQLite.SQLiteConnection.ClearAllPools();
		}

		// Opens a new local project into its window, runs the test's steps there (they close it), and gives the one reference's title in the project as saved.
		static string TitleSavedAfter(Action<ProjectShell, Project, string> stepsClosingTheShell)
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001close-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			ShellTest.OnUiThread(() =>
			{
				var shell = OpenShell(folder, out var project);
				try
				{
					stepsClosingTheShell(shell, project, folder);
				}
				finally
				{
					CloseAll();
				}
			});
			var reopened = Task.Run(() => Garvetro.Tests.Persistence.LocalProject.OpenAsync(Path.Combine(folder, "Local.ctv6"))).Result;
			var title = reopened.References.Single().Title;
			reopened.Dispose();
			System.Data.SQLite.SQLiteConnection.ClearAllPools();
			return title;
		}

		[Fact]
		public void ProjectWindowAutoSavesAndClosingItSavesClosesTheProjectsFormsAndBacksTheProjectUp()
		{
			Assert.Equal("The Magic Mountain", TitleSavedAfter((shell, project, folder) =>
			{
				// The auto-save timer (a minute in the program) saves the project's changes.
				var autoSaveTimer = (System.Windows.Forms.Timer)typeof(ProjectShell).GetField("_autoSaveTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shell);
				autoSaveTimer.Interval = 100;
				project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
				ShellTest.PumpUntil(() => !project.IsDirty);

				var dialog = new QuitGarvetroDialog(shell.PrimaryMainForm);
				dialog.Show(shell.PrimaryMainForm);
				project.References[0].Title = "The Magic Mountain";

				Program.ShowStartFormAfterLastProjectShellQuit = true;
				Assert.Empty(ShellClose.CloseAnyway(shell));

				Assert.True(dialog.IsDisposed);
				Assert.Empty(Program.ProjectShells);
				Assert.Single(Directory.GetFiles(Path.Combine(folder, "Backup", "Local"), "*.zip"));
			}));
		}

		[Fact]
		public void ClosingTheProjectWithASecondWindowAndTheSearchFormOpenSavesClosesThemAndBacksTheProjectUp()
		{
			Assert.Equal("Der Zauberberg", TitleSavedAfter((shell, project, folder) =>
			{
				// A second window of the project, as the search form's "Open reference in new window" opens it.
				var second = new MainForm();
				shell.RegisterAsyncMainForm(second);
				second.SetProjectShell(shell);
				second.Show();
				var search = new SearchForm(shell);
				search.Show(shell.PrimaryMainForm);
				project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });

				// File > Exit and File > Close project, in either window, close the project's primary window.
				Program.ShowStartFormAfterLastProjectShellQuit = true;
				Assert.Empty(ShellClose.CloseAnyway(shell));

				Assert.True(second.IsDisposed);
				Assert.True(search.IsDisposed);
				Assert.Single(Directory.GetFiles(Path.Combine(folder, "Backup", "Local"), "*.zip"));
			}));
		}

		[Fact]
		public void ClosingADirtyCloudProjectWhileAnotherProjectsSavesAreListedClosesIt()
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				Program.Settings.Backup.FolderPath = Path.Combine(temp.Root, "Backup");
				// Another open project's file is damaged: its two saves fail, and both stay in the program's task list.
				var other = temp.Project;
				other.References.Add(new Reference(other, ReferenceType.Book) { Title = "Der Zauberberg" });
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
				File.WriteAllBytes(other.PersistenceManager.ConnectionString, Enumerable.Repeat((byte)'x', 8192).ToArray());
				var failed = new[] { new SaveProjectBackgroundTask(other), new SaveProjectBackgroundTask(other) };
				foreach (var save in failed)
				{
					save.Start();
					Assert.ThrowsAny<Exception>(() => Task.Run(() => save.AwaitBackgroundTask()).GetAwaiter().GetResult());
				}
				var tasks = (System.Collections.Generic.List<BackgroundTask>)typeof(BackgroundTaskCollection).GetField("_tasks", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				try
				{
					var cloud = new Project(temp.Engine, new DesktopProjectConfiguration(temp.Engine, ProjectType.DesktopCloud, "Key=cloud-test;Name=Cloud test"));
					ShellTest.OnUiThread(() =>
					{
						var shell = Program.CreateShell(cloud);
						try
						{
							cloud.References.Add(new Reference(cloud, ReferenceType.Book) { Title = "Effi Briest" });

							// Offline, the cloud project's unsaved changes close without a question, and the close goes on to its end:
							// the window's settings are kept.
							Program.ShowStartFormAfterLastProjectShellQuit = true;
							Assert.Empty(ShellClose.CloseAnyway(shell));
							Assert.True(File.Exists(Path.Combine(temp.Root, "Shell.xml")));
						}
						finally
						{
							CloseAll();
						}
					});
				}
				finally
				{
					// The failed saves leave the program's task list (one per process), as a handler of their fault would take them.
					tasks.RemoveAll(task => failed.Contains(task));
				}
			}
		}

		[Fact]
		public void AttachmentThatNothingUsesGoesIntoTheProjectsRecycleBinThroughItsShell()
		{
			using (var temp = EngineProject.Start())
			{
				var project = temp.Project;
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				Program.Settings.Backup.FolderPath = Path.Combine(temp.Root, "Backup");
				ShellTest.OnUiThread(() =>
				{
					Program.CreateShell(project);
					try
					{
						var attachments = Directory.CreateDirectory(project.Addresses.GetFolderPath(GarvetroFolder.Attachments)).FullName;
						File.WriteAllText(Path.Combine(attachments, "old.pdf"), "%PDF old");
						var address = new ElectronicAddressUri(project, "old.pdf");

						Assert.True(address.DeleteAttachmentSafe(project));
						ShellTest.PumpUntil(() => !File.Exists(Path.Combine(attachments, "old.pdf")));
						var recycled = Directory.GetFiles(project.Addresses.GetFolderPath(GarvetroFolder.RecycleBin)).Single();
						Assert.Equal("%PDF old", File.ReadAllText(recycled));

						// A file that is gone already, or an address that is no attachment, is left alone.
						Assert.False(address.DeleteAttachmentSafe(project));
						Assert.False(new ElectronicAddressUri(project, "https://example.org/old.pdf").DeleteAttachmentSafe(project));
					}
					finally
					{
						CloseAll();
					}
				});
			}
		}
	}
}
