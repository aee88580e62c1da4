using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ProjectShellCloseTests
	{
		static void Pump(Func<bool> done)
		{
			var timeout = DateTime.Now.AddSeconds(60);
			while (!done() && DateTime.Now < timeout)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
			Assert.True(done());
		}

		static T Run<T>(Func<Task<T>> work)
		{
			var task = Task.Run(work);
			Pump(() => task.IsCompleted);
			return task.Result;
		}

		[Fact]
		public void ClosingTheProjectWindowSavesTheChangesClosesTheProjectsFormsAndBacksTheProjectUp()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001close-" + Guid.NewGuid().ToString("N"));
			var path = Path.Combine(folder, "Local.ctv6");
			Directory.CreateDirectory(Path.Combine(folder, "Backup"));
			Run(async () => { await SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Local" }, CancellationToken.None); return true; });
			var project = Run(() => Garvetro.Tests.Persistence.LocalProject.OpenAsync(path));
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			Program.Settings.Backup.FolderPath = Path.Combine(folder, "Backup");

			var shell = Program.CreateShell(project);
			try
			{
				var dialog = new QuitGarvetroDialog(shell.PrimaryMainForm);
				dialog.Show(shell.PrimaryMainForm);
				project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });

				Program.ShowStartFormAfterLastProjectShellQuit = true;
				shell.Close();
				Pump(() => project.IsDisposed);

				Assert.True(dialog.IsDisposed);
				Assert.Empty(Program.ProjectShells);
				Assert.Single(Directory.GetFiles(Path.Combine(folder, "Backup", "Local"), "*.zip"));
				var reopened = Run(() => Garvetro.Tests.Persistence.LocalProject.OpenAsync(path));
				Assert.Equal("Der Zauberberg", reopened.References.Single().Title);
				reopened.Dispose();
			}
			finally
			{
				foreach (var open in Program.ProjectShells.ToArray()) open.Close();
				Program.ShowStartFormAfterLastProjectShellQuit = false;
				Program.StartForm?.Close();
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
			}
		}
	}
}
