using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garvetro.Tests.DataExchange;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
	/// <summary>The OpenURL resolver list comes from the back office, here a server on this machine at the BackOfficeUrl setting.</summary>
	[Collection(nameof(Garvetro.Tests.Engine.SQLiteAlone))]
	public class OpenUrlSelectionDialogTests
	{
		/// <summary>
		/// status and body are the back office's answer for the resolver list; every other path
		/// gets 404.
		/// </summary>
		static void WithBackOffice(int status, string body, Action<OpenUrlSelectionDialog> test)
		{
			using (Garvetro.Tests.Shell.ShellTest.UseEngine(GarvetroEngine.CreateVolatileEngine()))
			using (new LocalServer(request => request.Url.AbsolutePath == "/api/OpenUrl/get" ? (status, body, null) : (404, null, null), isBackOffice: true))
			using (var dialog = new OpenUrlSelectionDialog(null))
			{
				dialog.Show();
				Application.DoEvents();
				test(dialog);
				dialog.Close();
			}
		}

		static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		[Fact]
		public void ListsTheResolversByCountryAndAClickChoosesOne()
		{
			// Resolvers are grouped under culture nodes and listed by name within each, so
			// Bibliothek comes before UB.
			WithBackOffice(200, "[{\"DisplayName\":\"UB Musterstadt\",\"Url\":\"http://127.0.0.1/ub\",\"Culture\":\"de-DE\"}," +
				"{\"DisplayName\":\"Example College\",\"Url\":\"http://127.0.0.1/college\",\"Culture\":\"en-US\"}," +
				"{\"DisplayName\":\"Bibliothek Beispiel\",\"Url\":\"http://127.0.0.1/bib\",\"Culture\":\"de-DE\"}]", dialog =>
			{
				var tree = Find<UltraTree>(dialog, "mainTree");
				Assert.Equal(new[] { "de-DE", "en-US" }, tree.Nodes.Select(n => n.Text));
				Assert.Equal(new[] { "Bibliothek Beispiel", "UB Musterstadt" }, tree.Nodes[0].Nodes.Select(n => n.Text));
				// OK stays disabled until a resolver is chosen.
				Assert.False(Find<Control>(dialog, "okButton").Enabled);

				// A single click on the resolver's text (the button pressed, then the click, as the mouse sends them).
				tree.Nodes[0].Expanded = true;
				Application.DoEvents();
				// Nodes[0].Nodes[1] is UB Musterstadt; the click lands 2 px inside its left edge,
				// halfway down.
				var bounds = ((TreeView)tree).Nodes[0].Nodes[1].Bounds;
				var click = new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2, bounds.Y + bounds.Height / 2, 0);
				// The protected handlers are called through reflection in the order the mouse
				// sends them.
				foreach (var step in new[] { "OnMouseDown", "OnMouseClick" })
					tree.GetType().GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { click });

				// The chosen resolver's Url becomes the dialog's Url.
				Assert.Equal("http://127.0.0.1/ub", dialog.Url);
				Assert.True(Find<Control>(dialog, "okButton").Enabled);
			});
		}

		[Fact]
		public void ABackOfficeWithoutTheListLeavesItEmptyAndSaysSo()
		{
			WithBackOffice(404, null, dialog =>
			{
				Assert.Empty(Find<UltraTree>(dialog, "mainTree").Nodes);
				// With no list, Url is an empty string, not null.
				Assert.Equal(string.Empty, dialog.Url);
				Assert.Equal("The back office cannot be reached: no list to choose from.", Find<Control>(dialog, "titleLabel").Text);
			});
		}
	}
}
