using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class OpenUrlSelectionDialogTests
	{
		[Fact]
		public void OpenUrlDialogListsTheBackOfficesResolversByCultureAndADoubleClickPicksOne()
		{
			var root = Path.Combine(Path.GetTempPath(), "s001openurl-" + Guid.NewGuid().ToString("N"));
			var variables = new[] { "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
			var saved = variables.Select(System.Environment.GetEnvironmentVariable).ToArray();
			foreach (var variable in variables) System.Environment.SetEnvironmentVariable(variable, Path.Combine(root, variable));
			// The back office's OpenURL list, from the stand-in server at the tests' BackOfficeUrl.
			using (var backOffice = new Garvetro.Tests.DataExchange.LocalServer(request => request.Url.AbsolutePath.StartsWith("/api/OpenUrl/get")
				? (200, "[{\"Id\":\"" + Guid.NewGuid() + "\",\"Url\":\"http://resolver.example/openurl\",\"DisplayName\":\"University Library\",\"Culture\":\"de-DE\"}]", null)
				: (404, string.Empty, null), isBackOffice: true))
			{
				try
				{
					new GarvetroDesktopEngineConfiguration(GarvetroEngineType.Desktop, Path.Combine(root, "Garvetro 6"), null).Save();
					Assert.Null(Program.StartEngine());

					string[] listed = null;
					string url = null;
					var result = DialogResult.None;
					Exception failure = null;
					var thread = new Thread(() =>
					{
						try
						{
							using (var dialog = new OpenUrlSelectionDialog(null))
							{
								dialog.Shown += (s, e) =>
								{
									var tree = (TreeView)dialog.Controls.Find("mainTree", true)[0];
									tree.ExpandAll();
									listed = tree.Nodes.Cast<TreeNode>().SelectMany(node => new[] { node.Text }.Concat(node.Nodes.Cast<TreeNode>().Select(child => child.Text))).ToArray();
									// The user double-clicks the resolver.
									var resolver = tree.Nodes[0].Nodes[0];
									tree.SelectedNode = resolver;
									var point = new System.Drawing.Point(resolver.Bounds.Left + 2, resolver.Bounds.Top + resolver.Bounds.Height / 2);
									typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0) });
									if (dialog.DialogResult == DialogResult.None) dialog.Close();
								};
								result = dialog.ShowDialog();
								url = dialog.Url;
							}
						}
						catch (Exception exception) { failure = exception; }
					});
					thread.SetApartmentState(ApartmentState.STA);
					thread.Start();
					Assert.True(thread.Join(120000));
					if (failure != null) throw new Exception(failure.Message, failure);

					Assert.Equal(new[] { "de-DE", "University Library" }, listed);
					Assert.Equal(DialogResult.OK, result);
					Assert.Equal("http://resolver.example/openurl", url);
				}
				finally
				{
					Program.StopEngine();
					for (var i = 0; i < variables.Length; i++) System.Environment.SetEnvironmentVariable(variables[i], saved[i]);
				}
			}
		}
	}
}
