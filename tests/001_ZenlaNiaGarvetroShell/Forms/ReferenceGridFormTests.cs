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
					grid.Rows[row.Index == 0 ? 1 : 0].Selected = true;
					Assert.Equal("Effi Briest & Co", Assert.Single(form.SelectedReferences).Title);

					var file = Path.Combine(folder, "Thesis.xls");
					form.ExportToExcel(file);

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
	}
}
