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
	public class ReferenceFilterTests
	{
		[Fact]
		public void CitedReferencesFilterListsOnlyThoseReferencesInTheProjectWindow()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001filter-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			var mann = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
			var fontane = new Reference(project, ReferenceType.Book) { Title = "Effi Briest" };
			project.References.Add(mann);
			project.References.Add(fontane);

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var mainForm = shell.PrimaryMainForm;
					var list = (ListView)mainForm.Controls.Find("referenceListView", true)[0];
					Assert.Equal(2, list.Items.Count);

					// The publication forms' "filter with cited references" command.
					mainForm.ReferenceEditorFilterSet.Filters.ReplaceBy(new[] { new ReferenceFilter(new[] { fontane, fontane }, ReferenceFilterTypeInternal.CitedReferences) });
					Assert.Equal(new object[] { fontane }, list.Items.Cast<ListViewItem>().Select(item => item.Tag).ToArray());

					// Invert keeps every reference that is not in the filter's list.
					mainForm.ReferenceEditorFilterSet.Filters.ReplaceBy(new[] { new ReferenceFilter(new[] { fontane }, ReferenceFilterTypeInternal.CitedReferences) { Invert = true } });
					Assert.Equal(new object[] { mann }, list.Items.Cast<ListViewItem>().Select(item => item.Tag).ToArray());

					mainForm.ReferenceEditorFilterSet.Filters.Clear();
					Assert.Equal(2, list.Items.Count);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		/// <summary>
		/// A minimal context provider. The test sets its Context to the active cell, which the
		/// condition then inspects.
		/// </summary>
		class CellContext : Infragistics.Win.IConditionContextProvider
		{
			public object Context { get; set; }
		}

		[Fact]
		public void FilterEditorMarksTheRowsOfInvertedFilters()
		{
			var filters = new[]
			{
				new ReferenceFilter(new Reference[0], ReferenceFilterTypeInternal.CitedReferences),
				new ReferenceFilter(new Reference[0], ReferenceFilterTypeInternal.CitedReferences) { Invert = true },
			};
			using (var form = new Form())
			{
				var grid = new ZenlaNia.Controls.UltraGrid { Dock = DockStyle.Fill };
				form.Controls.Add(grid);
				grid.DataSource = filters;
				// The form is shown and messages are pumped so the grid has built its rows before
				// they are indexed.
				form.Show();
				Application.DoEvents();

				Infragistics.Win.ICondition condition = new FilterEditorInvertCondition();
				var context = new CellContext();
				// With no cell as context, the condition never matches.
				Assert.False(condition.Matches(null, context));
				for (var row = 0; row < filters.Length; row++)
				{
					grid.CurrentCell = grid.Rows[row].Cells[0];
					context.Context = grid.ActiveCell;
					Assert.Equal(filters[row].Invert, condition.Matches(null, context));
				}
			}
		}
	}
}
