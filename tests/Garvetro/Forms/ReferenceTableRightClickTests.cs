using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	// The reference table's context menu acts on the rows selected.
	[Collection("WinForms")]
	public class ReferenceTableRightClickTests
	{
		[Fact]
		public void ARightClickOnASelectedRowKeepsTheRowsSelected()
		{
			// WithProject's project holds two references. SelectAll followed by a right-click must
			// still leave both of them selected.
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var table = ReferenceGridFormTests.OpenReferenceTable(shell, out var grid);
				grid.SelectAll();
				var cell = grid.GetCellDisplayRectangle(0, 0, false);
				// OnMouseDown is protected, so it is invoked through reflection. The point lies 5
				// pixels inside the first cell, so the right-click hits row 0 rather than a
				// border.
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 5, cell.Y + 5, 0) });
				Assert.Equal(2, table.SelectedReferences.Count);
				table.Close();
			});
		}

		[Fact]
		public void HideColumnTakesTheTickOffTheColumnsItemAndItsClickShowsTheColumnAgain()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var table = ReferenceGridFormTests.OpenReferenceTable(shell, out var grid);
				// A right-click on the header opens the columns menu (the toolbars manager's popup).
				ToolStripMenuItem ColumnsMenuItem(string caption)
				{
					// The header is right-clicked on every call because each call closes the menu
					// again. The menu is read from the manager's private _menus dictionary under
					// "ColumnsMenu".
					ReferenceGridFormTests.MouseOnHeader(grid, "ShortTitle", MouseButtons.Right, "OnMouseDown", "OnMouseUp");
					var manager = typeof(ReferenceGridForm).GetField("toolbarsManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table);
					var menu = (ContextMenuStrip)((System.Collections.IDictionary)typeof(Infragistics.Win.UltraWinToolbars.UltraToolbarsManager).GetField("_menus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager))["ColumnsMenu"];
					// Captions are compared without '&' because menu texts carry mnemonic markers.
					var item = menu.Items.OfType<ToolStripMenuItem>().First(menuItem => menuItem.Text.Replace("&", "") == caption);
					menu.Close();
					return item;
				}

				ColumnsMenuItem("Hide column").PerformClick();
				Assert.False(grid.Columns["ShortTitle"].Visible);
				var shortTitle = ColumnsMenuItem("Short title");
				Assert.False(shortTitle.Checked);
				shortTitle.PerformClick();
				Assert.True(grid.Columns["ShortTitle"].Visible);
				table.Close();
			});
		}

		[Fact]
		public void NoRowIsSelectedUntilTheUserSelectsOne()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var table = ReferenceGridFormTests.OpenReferenceTable(shell, out var grid);
				Assert.Empty(table.SelectedReferences);
				// After the selected row is removed from the filter, no other row becomes selected
				// in its place.
				grid.Rows[0].Selected = true;
				ReferenceGridFormTests.Click(table, "References", "Filter", "Remove selected references from the filter");
				Assert.Empty(table.SelectedReferences);
				table.Close();
			});
		}
	}
}
