using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class DbServerDialogTests
	{
		// The dialog's work continues in its own message loop (a test thread's Windows Forms context may belong to a thread of an
		// earlier test).
		class DialogContext : SynchronizationContext
		{
			readonly Control _control;
			public DialogContext(Control control) { _control = control; }
			public override void Post(SendOrPostCallback d, object state) => _control.BeginInvoke(d, state);
			public override void Send(SendOrPostCallback d, object state) => _control.Invoke(d, state);
		}

		[Fact]
		public void ProjectListOfADbServerThatDoesNotAnswerOpensAndReportsTheFailedConnection()
		{
			var root = Path.Combine(Path.GetTempPath(), "s001dbserver-" + Guid.NewGuid().ToString("N"));
			var variables = new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
			var saved = variables.Select(System.Environment.GetEnvironmentVariable).ToArray();
			foreach (var variable in variables) System.Environment.SetEnvironmentVariable(variable, Path.Combine(root, variable));
			try
			{
				new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, Path.Combine(root, "Garvetro 6"), null).Save();
				Assert.Null(Program.StartEngine());
				// No SQL Server runs here: a port on this machine where nothing listens.
				Program.Engine.SqlServerInfo = new SqlServerInfo("Data Source=127.0.0.1,9;Initial Catalog=Garvetro;User ID=sa;Password=secret;Connect Timeout=2", false);

				// The dialog runs on an STA thread of its own, whose message loop gets its work's continuations.
				string reported = null;
				var listed = -1;
				var thread = new Thread(() =>
				{
					WindowsFormsSynchronizationContext.AutoInstall = false;
					using (var dialog = new OpenDbServerProjectDialog(null))
					{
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
						dialog.Load += (s, e) => SynchronizationContext.SetSynchronizationContext(new DialogContext(dialog));
						dialog.Shown += (s, e) => timer.Start();
						dialog.ShowDialog();
					}
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				Assert.True(thread.Join(120000));

				// The message box came (under the program's name), and no project was listed.
				Assert.NotNull(reported);
				Assert.Equal(0, listed);
			}
			finally
			{
				Program.StopEngine();
				for (var i = 0; i < variables.Length; i++) System.Environment.SetEnvironmentVariable(variables[i], saved[i]);
			}
		}
	}
}
