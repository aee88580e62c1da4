using System;
using System.Linq;
using System.Windows.Forms;
using Garvetro.Tests.DataExchange;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
	/// <summary>The bookstores come from the back office, here a server on this machine at the BackOfficeUrl setting.</summary>
	[Collection(nameof(Garvetro.Tests.Engine.SQLiteAlone))]
	public class BookstoreFavoritesDialogTests
	{
		/// <summary>
		/// New ids on each run, so only the list served below defines the stores.
		/// </summary>
		static readonly Guid Hugendubel = Guid.NewGuid(), Thalia = Guid.NewGuid(), Powells = Guid.NewGuid();

		/// <summary>
		/// status is the back office's answer for the bookstore list. 200 serves body, and any
		/// other status leaves the dialog without a list.
		/// </summary>
		static void WithDialog(int status, Action<BookstoreFavoritesDialog, GarvetroEngine> test)
		{
			var body = "[{\"Id\":\"" + Hugendubel + "\",\"DisplayName\":\"Hugendubel\",\"Culture\":\"de-DE\"}," +
				"{\"Id\":\"" + Thalia + "\",\"DisplayName\":\"Thalia\",\"Culture\":\"de-DE\"}," +
				"{\"Id\":\"" + Powells + "\",\"DisplayName\":\"Powell's\",\"Culture\":\"en-US\"}]";
			var engine = GarvetroEngine.CreateVolatileEngine();
			// Hugendubel starts as a favourite: it shows in the selected tree and is disabled in
			// the available one.
			engine.Settings.DataExchange.BookstoreFavorites.Add(Hugendubel, "Hugendubel");
			// Only the bookstore list path is served; every other request gets 404.
			using (Garvetro.Tests.Shell.ShellTest.UseEngine(engine))
			using (new LocalServer(request => request.Url.AbsolutePath == "/api/Bookstore/get" ? (status, body, null) : (404, null, null), isBackOffice: true))
			using (var dialog = new BookstoreFavoritesDialog(null))
			{
				dialog.Show();
				// Lets the dialog load and show the list before the test looks at it.
				Application.DoEvents();
				test(dialog, engine);
				dialog.Close();
			}
		}

		static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		[Fact]
		public void AddsAndRemovesFavouritesAndOkStoresThemInOrder()
		{
			WithDialog(200, (dialog, engine) =>
			{
				var available = Find<UltraTree>(dialog, "availableTree");
				var selected = Find<UltraTree>(dialog, "selectedTree");
				// The available tree groups the stores under one top node per culture.
				Assert.Equal(new[] { "de-DE", "en-US" }, available.Nodes.Select(n => n.Text));
				var hugendubel = available.Nodes[0].Nodes[Hugendubel.ToString()];
				Assert.False(hugendubel.Enabled);
				Assert.Equal(new[] { "Hugendubel" }, selected.Nodes.Select(n => n.Text));

				// A culture node alone cannot be added; a store can.
				available.Nodes[1].Selected = true;
				Assert.False(Find<Button>(dialog, "addButton").Enabled);
				available.Nodes[1].Selected = false;
				// A culture node alone does not enable Add; selecting a store under it does.
				available.Nodes[1].Nodes[0].Selected = true;
				available.Nodes[0].Nodes[Thalia.ToString()].Selected = true;
				Assert.True(Find<Button>(dialog, "addButton").Enabled);
				Find<Button>(dialog, "addButton").PerformClick();
				Assert.Equal(new[] { "Hugendubel", "Powell's", "Thalia" }, selected.Nodes.Select(n => n.Text));
				Assert.False(available.Nodes[0].Nodes[Thalia.ToString()].Enabled);

				// Removing a favourite makes its store available again.
				selected.Nodes[0].Selected = true;
				// FormBase refreshes a form's state on load and after toolbar commands only; here as an idle refresh would.
				typeof(ZenlaNia.Controls.FormBase).GetMethod("UpdateGui", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dialog, null);
				Find<Button>(dialog, "removeButton").PerformClick();
				Assert.True(hugendubel.Enabled);

				Find<Button>(dialog, "okButton").PerformClick();
				// Hugendubel was removed, so only the two added stores remain, in this order.
				Assert.Equal(new[] { Powells, Thalia }, engine.Settings.DataExchange.BookstoreFavorites.Keys);
			});
		}

		[Fact]
		public void WithoutTheBackOfficeTheFavouritesStillShow()
		{
			// 404 leaves the available tree empty, but the favourites stored in the settings still
			// fill the selected tree.
			WithDialog(404, (dialog, engine) =>
			{
				Assert.Empty(Find<UltraTree>(dialog, "availableTree").Nodes);
				Assert.Equal("The back office cannot be reached: no list to choose from.", Find<Control>(dialog, "availableLabel").Text);
				Assert.Equal(new[] { "Hugendubel" }, Find<UltraTree>(dialog, "selectedTree").Nodes.Select(n => n.Text));
			});
		}
	}
}
