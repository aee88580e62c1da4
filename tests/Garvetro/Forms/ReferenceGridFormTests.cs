using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class ReferenceGridFormTests
	{
		[Fact]
		public void ReferenceTableListsTheProjectsReferencesAndExportsThemToAnExcelFile()
		{
			// A project as the program opens it (the year that the table shows follows the engine's settings).
			using var temp = EngineProject.Start();
			var folder = temp.Root;
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			var project = temp.Project;
			var novel = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", Doi = "10.1000/zauberberg", Year = "1924" };
			novel.Authors.Add(new Person(project, "Mann"));
			project.References.Add(novel);
			project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Effi Briest & Co" });

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "References", "Reference table");
					var form = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<ReferenceGridForm>(shell.PrimaryMainForm.OwnedForms));
					Application.DoEvents();

					var grid = (DataGridView)form.Controls.Find("mainGrid", true)[0];
					Assert.Equal(2, grid.Rows.Count);
					// The designer's columns show the short title, the authors and the year (its rows sorted by the authors).
					var row = grid.Rows.Cast<DataGridViewRow>().Single(item => ((ReferenceTableDisplayItem)item.DataBoundItem).Reference == novel);
					Assert.Equal(novel.ShortTitle, row.Cells["ShortTitle"].FormattedValue);
					Assert.Equal("Mann", row.Cells["AuthorsOrEditorsOrOrganizations"].FormattedValue);
					Assert.Equal("1924", row.Cells["YearResolved"].FormattedValue);
					// They are headed by their captions (Tools' Column<key> texts), as is the Excel export.
					Assert.Equal(new[] { "Short title", "Authors, editors or organizations", "Year" }, new[] { "ShortTitle", "AuthorsOrEditorsOrOrganizations", "YearResolved" }.Select(key => grid.Columns[key].HeaderText));
					grid.ClearSelection();
					// Selects the other of the two rows, which is "Effi Briest & Co".
					grid.Rows[row.Index == 0 ? 1 : 0].Selected = true;
					Assert.Equal("Effi Briest & Co", Assert.Single(form.SelectedReferences).Title);

					var file = Path.Combine(folder, "Thesis.xls");
					form.ExportToExcel(file);

					// The export is read as text. Cell values stand between tags, as in ">Mann<",
					// and "&" is escaped as "&amp;". The absence of ">ShortTitle<" shows the
					// headers use captions, not column keys.
					var workbook = File.ReadAllText(file);
					Assert.Contains("Der Zauberberg", workbook);
					Assert.Contains("10.1000/zauberberg", workbook);
					Assert.Contains(">Mann<", workbook);
					Assert.Contains(">1924<", workbook);
					Assert.Contains("Effi Briest &amp; Co", workbook);
					Assert.Contains(">Short title<", workbook);
					Assert.DoesNotContain(">ShortTitle<", workbook);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void TableToolsDuplicateDeleteLabelAndFilterTheProjectsReferences()
		{
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var project = temp.Project;
			var novel = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
			var essay = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Effi Briest" });
			var other = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Buddenbrooks" });

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "References", "Reference table");
					var form = shell.PrimaryMainForm.OwnedForms.OfType<ReferenceGridForm>().Single();
					var grid = (DataGridView)form.Controls.Find("mainGrid", true)[0];
					Reference[] Rows() => grid.Rows.Cast<DataGridViewRow>().Select(row => ((ReferenceTableDisplayItem)row.DataBoundItem).Reference).ToArray();
					// Clears the selection first, so only the given references end up selected.
					void Select(params Reference[] references)
					{
						grid.ClearSelection();
						foreach (DataGridViewRow row in grid.Rows) row.Selected = references.Contains(((ReferenceTableDisplayItem)row.DataBoundItem).Reference);
					}
					Application.DoEvents();

					Select(essay);
					Click(form, "References", "Duplicate");
					// The duplicate's title gets the "Duplicate: " prefix. Single fails if there
					// is not exactly one, and the rows grow from 3 to 4.
					var duplicate = project.References.Single(reference => reference.Title == "Duplicate: Effi Briest");
					Assert.Equal(4, Rows().Length);

					Select(essay);
					Click(form, "Edit", "Label 1", "Set label 1");
					Assert.True(essay.HasLabel1);

					// The filters made from the table's rows.
					Select(novel, duplicate);
					Click(form, "References", "Filter", "Show selected references only");
					// Sorting by title makes the checks independent of the grid's row order.
					Assert.Equal(new[] { novel, duplicate }, Rows().OrderBy(reference => reference.Title));
					Click(form, "References", "Filter", "Invert filter");
					// Inverting shows the other two references, sorted by title as "Buddenbrooks"
					// and "Effi Briest".
					Assert.Equal(new[] { other, essay }, Rows().OrderBy(reference => reference.Title));
					Click(form, "References", "Filter", "Clear filter");
					Assert.Equal(4, Rows().Length);

					Select(duplicate);
					Click(form, "Edit", "Delete");
					Assert.DoesNotContain(duplicate, project.References);
					Assert.DoesNotContain(duplicate, Rows());

					// A tool whose work the program does not hold is not offered.
					Assert.False(MenuItem(form, "References", "Show duplicates").Enabled);
					Assert.False(MenuItem(form, "Lists").Enabled);

					Click(form, "File", "Close");
					Assert.True(form.IsDisposed);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void AClickOnAColumnHeaderSortsTheRowsByItAndASecondClickTurnsTheOrderKeepingTheSelection()
		{
			PublicationExportTests.WithProject((folder, shell, references) =>
			{
				var form = OpenReferenceTable(shell, out var grid);
				void ClickHeader() => MouseOnHeader(grid, "YearResolved", MouseButtons.Left, "OnMouseDown", "OnMouseClick", "OnMouseUp");
				Reference[] Rows() => grid.Rows.Cast<DataGridViewRow>().Select(row => ((ReferenceTableDisplayItem)row.DataBoundItem).Reference).ToArray();

				grid.Rows.Cast<DataGridViewRow>().Single(row => ((ReferenceTableDisplayItem)row.DataBoundItem).Reference == references[1]).Selected = true;
				// The first click sorts ascending and the second sorts descending, as the sort
				// glyph checked below shows.
				ClickHeader();
				Assert.Equal(new[] { references[1], references[0] }, Rows());
				ClickHeader();
				Assert.Equal(new[] { references[0], references[1] }, Rows());
				// The selected row stays selected in its new place.
				Assert.Equal(new[] { references[1] }, form.SelectedReferences);
				Assert.Equal(SortOrder.Descending, grid.Columns["YearResolved"].HeaderCell.SortGlyphDirection);
				// The wait cursor, if one is shown while sorting, must be reset afterwards.
				Assert.Equal(Cursors.Default, form.Cursor);
				form.Close();
			});
		}

		/// <summary>The table's menu item on the path of captions (its menus opened, as they fill when they open).</summary>
		static ToolStripMenuItem MenuItem(Form form, params string[] path)
		{
			Application.DoEvents();
			var items = ShellTest.AllControls(form).OfType<MenuStrip>().SelectMany(strip => strip.Items.OfType<ToolStripMenuItem>());
			ToolStripMenuItem item = null;
			foreach (var caption in path)
			{
				// The item is null at the first caption, so the top-level items are searched. Each
				// parent menu is opened before its items are searched.
				item?.ShowDropDown();
				item = (item?.DropDownItems.OfType<ToolStripMenuItem>() ?? items).First(menuItem => menuItem.Available && menuItem.Text.Replace("&", "") == caption);
			}
			// Closes every drop-down opened on the way, from the item up to the top, so no menu
			// stays open.
			for (var open = item.OwnerItem as ToolStripMenuItem; open != null; open = open.OwnerItem as ToolStripMenuItem) open.HideDropDown();
			return item;
		}

		internal static void Click(Form form, params string[] path) => MenuItem(form, path).PerformClick();

		/// <summary>The project window's References > Reference table, and its grid.</summary>
		internal static ReferenceGridForm OpenReferenceTable(ProjectShell shell, out DataGridView grid)
		{
			MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "References", "Reference table");
			var table = shell.PrimaryMainForm.OwnedForms.OfType<ReferenceGridForm>().Single();
			Application.DoEvents();
			grid = (DataGridView)table.Controls.Find("mainGrid", true)[0];
			return table;
		}

		/// <summary>The mouse's events, with the button, on the header of the grid's column.</summary>
		internal static void MouseOnHeader(DataGridView grid, string column, MouseButtons button, params string[] events)
		{
			// Row index -1 gives the column's header cell. The events are raised 5 pixels inside
			// its top-left corner.
			var header = grid.GetCellDisplayRectangle(grid.Columns[column].Index, -1, false);
			foreach (var name in events)
				typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new MouseEventArgs(button, 1, header.X + 5, header.Y + 5, 0) });
		}

	}
}
