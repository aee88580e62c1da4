using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Search;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class SearchFormTests
	{
		[Fact]
		public void QuickSearchFindsTheReferencesThatMatchInAnyFieldGroupedByField()
		{
			// A project as the program opens it (SearchForm.UpdateGui reads its permissions).
			using var temp = EngineProject.Start();
			// Program.Settings is static, so each test points it at a file in its own temporary
			// root before any shell is created.
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var project = temp.Project;
			var novel = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
			// The essay matches only through its Notes, in lower case, so quick search must ignore
			// case. Effi Briest's "Zauber" alone must not match at all.
			var essay = new Reference(project, ReferenceType.Book) { Title = "Mann und die Moderne", Notes = "Reads the zauberberg as a novel of time" };
			var other = new Reference(project, ReferenceType.Book) { Title = "Effi Briest", Notes = "Zauber des Nordens" };
			project.References.Add(novel);
			project.References.Add(essay);
			project.References.Add(other);

			// On a UI thread of its own, as the program's: closing saves the project behind a progress window.
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					// The references' toolbar of the project window opens the search.
					var mainForm = shell.PrimaryMainForm;
					// DoEvents lets the main form finish building its toolbars before the button
					// is looked up. The second call lets the search form open.
					Application.DoEvents();
					ShellTest.AllControls(mainForm).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripButton>()).First(item => item.Text == "Search...").PerformClick();
					Application.DoEvents();
					var form = mainForm.OwnedForms.OfType<SearchForm>().Single();

					var startButton = (Button)form.Controls.Find("quickSearchStartButton", true)[0];
					// Start stays disabled while the criteria are empty.
					Assert.False(startButton.Enabled);
					form.Controls.Find("quickSearchCriteriaEditor", true)[0].Text = "Zauberberg";
					Assert.True(startButton.Enabled);
					startButton.PerformClick();
					Application.DoEvents();

					var tree = (UltraTree)form.Controls.Find("quickSearchResultGroupsTree", true)[0];
					var groups = tree.Nodes.Select(node => (SearchResultGroup)node.Tag).ToList();
					// There is one group per field in which a match was found: Title first, then
					// Notes. Each group holds only the references that matched in that field.
					Assert.Equal(new[] { "Title", "Notes" }, groups.Select(group => group.Field.PropertyName));
					Assert.Same(novel, Assert.Single(groups[0].References));
					Assert.Same(essay, Assert.Single(groups[1].References));

					// The grid shows the references of the selected group, its columns headed by their captions.
					var grid = (DataGridView)form.Controls.Find("searchResultsGrid", true)[0];
					Assert.Equal("Short title", grid.Columns["ShortTitle"].HeaderText);
					// Only the first group's reference is listed, so the grid follows the selected
					// group and not all hits.
					Assert.Equal("Der Zauberberg", grid.Rows.Cast<DataGridViewRow>().Select(row => ((ReferenceTableDisplayItem)row.DataBoundItem).Reference.Title).Single());
					// Its reference opens in another window of the project.
					grid.CurrentCell = grid.Rows[0].Cells[0];
					ShellTest.AllControls(form).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripButton>()).First(item => item.Text == "Open reference in new window").PerformClick();
					Assert.Same(novel, Application.OpenForms.OfType<MainForm>().Single(window => window != mainForm).ActiveReference);

					// The search is kept with the project; run from the saved searches, it searches again.
					((Button)form.Controls.Find("saveSavedSearchButton", true)[0]).PerformClick();
					Assert.Equal("Zauberberg", Assert.Single(project.ProjectSettings.SavedSearches).Criteria);
					// A different search runs first, so the saved search's result cannot simply be
					// the form's last result.
					form.Controls.Find("quickSearchCriteriaEditor", true)[0].Text = "Briest";
					startButton.PerformClick();
					var tabs = (UltraTabControl)form.Controls.Find("workspaceTabControl", true)[0];
					tabs.SelectedTab = tabs.Tabs["SavedSearches"];
					Application.DoEvents();
					var savedSearches = (DataGridView)form.Controls.Find("savedSearchesUltraGrid", true)[0];
					savedSearches.CurrentCell = savedSearches.Rows[0].Cells[0];
					((Button)form.Controls.Find("executeSavedSeachButton", true)[0]).PerformClick();
					// Running a saved search puts its criteria back into the editor and searches
					// again.
					Assert.Equal("Zauberberg", form.Controls.Find("quickSearchCriteriaEditor", true)[0].Text);
					Assert.Equal(new[] { "Title", "Notes" }, tree.Nodes.Select(node => ((SearchResultGroup)node.Tag).Field.PropertyName));
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		static SearchForm OpenSearch(ProjectShell shell)
		{
			Application.DoEvents();
			ShellTest.AllControls(shell.PrimaryMainForm).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripButton>()).First(item => item.Text == "Search...").PerformClick();
			Application.DoEvents();
			return shell.PrimaryMainForm.OwnedForms.OfType<SearchForm>().Single();
		}

		[Fact]
		public void ASavedSearchIsFoundAgainAfterTheProjectIsReopened()
		{
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			// The file path is taken now because the project is reopened from disk after the UI
			// thread has ended.
			var path = temp.Project.DesktopProjectConfiguration.SQLiteProjectInfo.FilePath;
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(temp.Project);
				try
				{
					var form = OpenSearch(shell);
					form.Controls.Find("quickSearchCriteriaEditor", true)[0].Text = "Zauberberg";
					((Button)form.Controls.Find("saveSavedSearchButton", true)[0]).PerformClick();
					var tabs = (UltraTabControl)form.Controls.Find("workspaceTabControl", true)[0];
					// A search saved from the Extended tab is kept as extended.
					tabs.SelectedTab = tabs.Tabs["Extended"];
					form.Controls.Find("extendedSearchCriteriaEditor", true)[0].Text = "Year:>=1920";
					((Button)form.Controls.Find("saveSavedSearchButton", true)[0]).PerformClick();
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});

			// Task.Run keeps the awaits off the test thread's context while that thread blocks on
			// the result.
			var project = System.Threading.Tasks.Task.Run(async () => await temp.Engine.Projects.OpenAsync(await DesktopProjectConfiguration.OpenAsync(temp.Engine, path))).GetAwaiter().GetResult();
			// Each kept with its kind (quick, extended).
			Assert.Equal(new[] { ("Zauberberg", false), ("Year:>=1920", true) }, project.ProjectSettings.SavedSearches.Select(search => (search.Criteria, search.IsExtended)));
		}

		[Fact]
		public void ExtendedSearchFindsTheReferencesThatMeetItsFieldTerms()
		{
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var project = temp.Project;
			Reference Add(string author, string title, string year, string notes = "")
			{
				var reference = new Reference(project, ReferenceType.Book) { Title = title, Year = year, Notes = notes };
				reference.Authors.Add(new Person(project, author));
				return project.References.Add(reference);
			}
			var novel = Add("Mann", "Der Zauberberg", "1924");
			Add("Mann", "Buddenbrooks", "1901");
			var essay = Add("Fontane", "Effi Briest", "1895", "Read by Thomas Mann");

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = OpenSearch(shell);
					var tabs = (UltraTabControl)form.Controls.Find("workspaceTabControl", true)[0];
					tabs.SelectedTab = tabs.Tabs["Extended"];
					Application.DoEvents();
					var tree = (UltraTree)form.Controls.Find("extendedSearchResultGroupsTree", true)[0];
					// The novel meets the Authors and Year terms. Buddenbrooks fails Year:>=1920.
					// Effi Briest meets the bracketed Title and Notes terms; its author is
					// Fontane.
					form.Controls.Find("extendedSearchCriteriaEditor", true)[0].Text = "Authors:Mann AND Year:>=1920 OR (Title:\"Effi Briest\" Notes:Mann)";
					((Button)form.Controls.Find("extendedSearchStartButton", true)[0]).PerformClick();

					// One group a field in which the references that meet the query were found.
					var groups = tree.Nodes.Select(node => (SearchResultGroup)node.Tag).ToDictionary(group => group.Field.PropertyName, group => group.References);
					// The names are sorted because only the set of fields is checked here, not
					// their order.
					Assert.Equal(new[] { "Authors", "Notes", "Title", "Year" }, groups.Keys.OrderBy(name => name));
					Assert.Equal(new[] { novel }, groups["Authors"]);
					Assert.Equal(new[] { novel }, groups["Year"]);
					Assert.Equal(new[] { essay }, groups["Title"]);

					// Saved and run from the saved searches after another search, it is the extended search again and finds the same.
					((Button)form.Controls.Find("saveSavedSearchButton", true)[0]).PerformClick();
					form.Controls.Find("extendedSearchCriteriaEditor", true)[0].Text = "Title:Buddenbrooks";
					((Button)form.Controls.Find("extendedSearchStartButton", true)[0]).PerformClick();
					tabs.SelectedTab = tabs.Tabs["SavedSearches"];
					Application.DoEvents();
					var savedSearches = (DataGridView)form.Controls.Find("savedSearchesUltraGrid", true)[0];
					savedSearches.CurrentCell = savedSearches.Rows[0].Cells[0];
					((Button)form.Controls.Find("executeSavedSeachButton", true)[0]).PerformClick();
					// The saved search run again must give the same fields with the same
					// references.
					Assert.Equal(groups, tree.Nodes.Select(node => (SearchResultGroup)node.Tag).ToDictionary(group => group.Field.PropertyName, group => group.References));
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void SelectOfASavedSearchListsOnlyItsReferencesInTheProjectWindow()
		{
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var project = temp.Project;
			var novel = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
			// "Zauber" matches only the first title.
			project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Effi Briest" });

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = OpenSearch(shell);
					form.Controls.Find("quickSearchCriteriaEditor", true)[0].Text = "Zauber";
					((Button)form.Controls.Find("saveSavedSearchButton", true)[0]).PerformClick();
					var tabs = (UltraTabControl)form.Controls.Find("workspaceTabControl", true)[0];
					tabs.SelectedTab = tabs.Tabs["SavedSearches"];
					Application.DoEvents();
					var savedSearches = (DataGridView)form.Controls.Find("savedSearchesUltraGrid", true)[0];
					savedSearches.CurrentCell = savedSearches.Rows[0].Cells[0];
					// All five buttons of the saved searches fit in their row.
					var delete = form.Controls.Find("deleteSavedSearchButton", true)[0];
					Assert.True(delete.Parent.ClientRectangle.Contains(delete.Bounds));

					((Button)form.Controls.Find("selectionSavedSearchButton", true)[0]).PerformClick();
					var list = (ListView)shell.PrimaryMainForm.Controls.Find("referenceListView", true)[0];
					// The project window then lists only the saved search's hits, so Effi Briest
					// is left out.
					Assert.Equal(new object[] { novel }, list.Items.Cast<ListViewItem>().Select(item => item.Tag).ToArray());
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

	}
}
