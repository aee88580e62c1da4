using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class DbServerDialogTests
	{
		[Fact]
		public void ProjectListOfADbServerThatDoesNotAnswerOpensAndReportsTheFailedConnection()
		{
			var root = Path.Combine(Path.GetTempPath(), "s001dbserver-" + Guid.NewGuid().ToString("N"));
			string reported = null;
			var listed = -1;
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				{
					// No SQL Server runs here: a port on this machine where nothing listens.
					Program.Engine.SqlServerInfo = new SqlServerInfo("Data Source=127.0.0.1,9;Initial Catalog=Garvetro;User ID=sa;Password=secret;Connect Timeout=2", false);
					var dialog = new OpenDbServerProjectDialog(null);
					// The failure comes as a message box over the dialog: its caption is taken and it is closed, then the dialog.
					var timer = new System.Windows.Forms.Timer { Interval = 100 };
					var started = DateTime.Now;
					timer.Tick += (s, e) =>
					{
						var messageBox = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().FullName.Contains("MessageBox"));
						if (messageBox != null)
						{
							reported = messageBox.Text;
							messageBox.Close();
						}
						if (reported != null || (DateTime.Now - started).TotalSeconds > 60)
						{
							timer.Stop();
							listed = dialog.Controls.Find("projectsFlowLayoutPanel", true)[0].Controls.Count;
							dialog.Close();
						}
					};
					dialog.Shown += (s, e) => timer.Start();
					dialog.ShowDialog();
					dialog.Dispose();
				}
			});

			// The message box came (under the program's name), and no project was listed.
			Assert.NotNull(reported);
			Assert.Equal(0, listed);
		}

		[Fact]
		public void AKnownDbServerProjectOpensThroughTheHelperWhichReportsTheFailedConnection()
		{
			var root = Path.Combine(Path.GetTempPath(), "s001dbserver-" + Guid.NewGuid().ToString("N"));
			string reported = null;
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				using (var startForm = new StartForm())
				{
					// A DB-server project that the program knows; nothing listens at its server.
					var knownProject = Program.Engine.Settings.General.KnownProjects.Add(ProjectType.DesktopSqlServer, "Data Source=127.0.0.1,9;Initial Catalog=Garvetro;User ID=sa;Password=secret;Connect Timeout=2;Schema=Dissertation");
					// The message box comes while the open waits for it: its text is taken and it is closed.
					var timer = ShellTest.AnswerMessageBoxes(text => reported = text);
					startForm.Show();
					startForm.OpenProject(knownProject.ConnectionIdentifier);
					ShellTest.PumpUntil(() => reported != null);
					timer.Stop();
					Assert.Empty(Program.ProjectShells);
				}
			});

			// OpenDbServerProjectHelper's check before loading reported the server's failure (not a missing project file).
			Assert.StartsWith(ZenlaNia.Resources.Strings.SqlServerInfo_ConnectionFailed.Split('{')[0], reported);
		}
	}
}
