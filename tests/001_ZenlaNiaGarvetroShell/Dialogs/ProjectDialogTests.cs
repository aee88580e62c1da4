using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
	[Collection("WinForms")]
	public class ProjectDialogTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		static void PumpUntil(Func<bool> condition)
		{
			var timeout = DateTime.Now.AddSeconds(60);
			while (!condition() && DateTime.Now < timeout)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
			Assert.True(condition());
		}

		[Fact]
		public void ConnectionTestToAServerThatIsNotThereFailsAndKeepsOkDisabled()
		{
			// No SQL Server runs here: the address is a port on this machine that nothing listens on.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			var engineProperty = typeof(Program).GetProperty(nameof(Program.Engine));
			var savedEngine = Program.Engine;
			engineProperty.SetValue(null, GarvetroEngine.CreateVolatileEngine());
			try
			{
				using (var dialog = new DbServerConnectionDialog(null))
				{
					dialog.Show();
					Application.DoEvents();
					Find<Control>(dialog, "connectionStringEditor").Text = $"Data Source=127.0.0.1,{port};Initial Catalog=GarvetroDB;User ID=garvetro;Password=secret;Connect Timeout=5";

					// What the test button runs (the button shows the exception's message in a message box).
					var test = (Func<CancellationToken, Task>)Delegate.CreateDelegate(typeof(Func<CancellationToken, Task>), dialog, "TestConnectionAsync");
					var task = test(CancellationToken.None);
					PumpUntil(() => task.IsCompleted);
					Assert.True(task.IsFaulted);
					Assert.False(string.IsNullOrEmpty(task.Exception.GetBaseException().Message));

					typeof(DbServerConnectionDialog).GetMethod("UpdateGui", Private).Invoke(dialog, null);
					Assert.Equal(string.Empty, Find<Control>(dialog, "projectsEditor").Text);
					Assert.False(Find<Control>(dialog, "okButton").Enabled);
					Assert.False(Find<Control>(dialog, "testConnectionSucceededLabel").Visible);
					dialog.Close();
				}
			}
			finally
			{
				engineProperty.SetValue(null, savedEngine);
			}
		}

		[Fact]
		public void ConvertingAFolderWithNoLegacyProjectsSaysSoAndStaysOpen()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001convert-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a project");
			try
			{
				using (var dialog = new ConvertProjectsDialog())
				{
					dialog.Show();
					Application.DoEvents();
					Find<Control>(dialog, "folderEditor").Text = folder;
					Find<ZenlaNia.Controls.Button>(dialog, "okButton").PerformClick();

					var infoLabel = Find<Label>(dialog, "infoLabel");
					PumpUntil(() => infoLabel.Text.Length > 0 || dialog.IsDisposed);
					Assert.False(dialog.IsDisposed);
					Assert.Equal($"No projects of earlier versions were found in {folder}.", infoLabel.Text);
					dialog.Close();
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
