using System;
using System.IO;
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
			var folder = Path.Combine(Path.GetTempPath(), "s001grid-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", Doi = "10.1000/zauberberg" });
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
					grid.ClearSelection();
					grid.Rows[1].Selected = true;
					Assert.Equal("Effi Briest & Co", Assert.Single(form.SelectedReferences).Title);

					var file = Path.Combine(folder, "Thesis.xls");
					form.ExportToExcel(file);

					var workbook = File.ReadAllText(file);
					Assert.Contains("Der Zauberberg", workbook);
					Assert.Contains("10.1000/zauberberg", workbook);
					Assert.Contains("Effi Briest &amp; Co", workbook);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}
	}
}
