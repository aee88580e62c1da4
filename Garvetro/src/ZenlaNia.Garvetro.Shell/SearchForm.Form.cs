using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using ZenlaNia.Garvetro.Search;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Searches the project: the text of the quick (or extended) search is looked for in the references' fields
	/// (<see cref="QueryEngine.Search"/>); the tree lists one result group a field, and the grid beside it the references of
	/// the selected group. This half holds the constructor, the handlers and the commands; the designer half is
	/// SearchForm.Designer.cs, the toolbar and control states are in SearchForm.cs.
	/// </summary>
	public partial class SearchForm : ProjectShellForm
	{
		/// <summary>Off while the form sets its check boxes from <see cref="QueryEngine"/>, so that they are not written back.</summary>
		bool _eventsEnabled = true;

		readonly ReferenceTableDisplayCollection _displayItems = new ReferenceTableDisplayCollection();

		public SearchForm(ProjectShell projectShell) : base(projectShell)
		{
			InitializeComponent();
			searchResultsGrid.InitializeLayout += (sender, e) =>
			{
				foreach (var column in e.Layout.Bands[0].Columns) column.Header.Caption = ReferenceTableDisplayItem.GetCaption(column.Key);
			};
			searchResultsGrid.DataSource = _displayItems;
			savedSearchesUltraGrid.DataSource = Project?.ProjectSettings.SavedSearches;

			quickSearchStartButton.Click += (sender, e) => Search(quickSearchCriteriaEditor.Text, quickSearchResultGroupsTree);
			extendedSearchStartButton.Click += (sender, e) => Search(extendedSearchCriteriaEditor.Text, extendedSearchResultGroupsTree);
			quickSearchCriteriaEditor.TextChanged += (sender, e) => UpdateGui();
			extendedSearchCriteriaEditor.TextChanged += (sender, e) => UpdateGui();
			quickSearchResultGroupsTree.AfterSelect += (sender, e) => ShowResultGroup(quickSearchResultGroupsTree);
			extendedSearchResultGroupsTree.AfterSelect += (sender, e) => ShowResultGroup(extendedSearchResultGroupsTree);
			searchResultsGrid.SelectionChanged += (sender, e) => UpdateToolbars();
			workspaceTabControl.SelectedTabChanged += (sender, e) => UpdateGui();
			saveSavedSearchButton.Click += (sender, e) => SaveSearch();
			executeSavedSeachButton.Click += (sender, e) => RunSavedSearch();
			// Select runs the saved search as Run does and lists only its references in the project window (the status bar's Clear filter lifts it).
			selectionSavedSearchButton.Click += (sender, e) =>
			{
				var groups = RunSavedSearch();
				if (groups != null) ProjectShell.PrimaryMainForm.ReferenceEditorFilterSet.Filters.ReplaceBy(new[] { new ReferenceFilter(groups.SelectMany(group => group.References), ReferenceFilterTypeInternal.SavedSearch) });
			};
			editSavedSearchesButton.Click += (sender, e) => ShowSavedSearch(SearchFormWorkspace.Extended, extendedSearchCriteriaEditor, false);
			renameSavedSearchButton.Click += (sender, e) => RenameSavedSearch();
			deleteSavedSearchButton.Click += (sender, e) => DeleteSavedSearch();
			savedSearchesUltraGrid.SelectionChanged += (sender, e) => UpdateGui();
			savedSearchesUltraGrid.CellEndEdit += (sender, e) => SaveSavedSearches();

			// The case boxes are shown inverted (checked: case is ignored).
			foreach (var checkBox in new[] { quickSearchMatchCaseCheckBox, extendedSearchMatchCaseCheckBox })
				checkBox.CheckedChanged += (sender, e) => ChangeOption(settings => settings.MatchCase = !((UltraCheckEditor)sender).Checked);
			foreach (var checkBox in new[] { quickSearchMatchWholeWordCheckBox, extendedSearchMatchWholeWordCheckBox })
				checkBox.CheckedChanged += (sender, e) => ChangeOption(settings => settings.MatchWholeWord = ((UltraCheckEditor)sender).Checked);
			foreach (var checkBox in new[] { quickSearchMatchEquivalentCharactersCheckBox, extendedSearchMatchEquivalentCharactersCheckBox })
				checkBox.CheckedChanged += (sender, e) => ChangeOption(settings => settings.MatchEquivalentCharacters = ((UltraCheckEditor)sender).Checked);
		}

		/// <summary>The tab shown (its key is the workspace's name).</summary>
		SearchFormWorkspace ActiveWorkspace => (SearchFormWorkspace)Enum.Parse(typeof(SearchFormWorkspace), workspaceTabControl.SelectedTab.Key);

		void ChangeOption(Action<Settings.QueryEngineSettings> change)
		{
			if (!_eventsEnabled || QueryEngine.Settings == null) return;
			change(QueryEngine.Settings);
			UpdateGui();
		}

		/// <summary>Searches the project's references for the text and lists the result groups in the tree; the first is selected. Returns the groups, or null when the text is not understood.</summary>
		IList<SearchResultGroup> Search(string criteria, UltraTree resultGroupsTree)
		{
			IList<SearchResultGroup> groups;
			try
			{
				// The extended search reads its field syntax (Authors:Mann AND Year:>=1920); the quick one looks for the text.
				groups = resultGroupsTree == extendedSearchResultGroupsTree ? QueryEngine.ExtendedSearch(Project?.References, criteria) : QueryEngine.Search(Project?.References, criteria);
			}
			catch (FormatException exception)
			{
				MessageBox.Show(this, exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}
			resultGroupsTree.Nodes.Clear();
			_displayItems.Load(null);
			foreach (var group in groups)
				resultGroupsTree.Nodes.Add(new UltraTreeNode(group.Field.PropertyName, group.ToString()) { Tag = group });
			if (resultGroupsTree.Nodes.Count != 0) resultGroupsTree.ActiveNode = resultGroupsTree.Nodes[0];
			UpdateGui();
			return groups;
		}

		void ShowResultGroup(UltraTree resultGroupsTree)
		{
			_displayItems.Load((resultGroupsTree.ActiveNode?.Tag as SearchResultGroup)?.References);
			UpdateToolbars();
		}

		/// <summary>The saved search of the active row of the saved searches, or null.</summary>
		SavedSearch SelectedSavedSearch => savedSearchesUltraGrid.ActiveRow?.ListObject as SavedSearch;

		/// <summary>Keeps the text of the quick (or extended) search and its kind with the project's settings, named by the text.</summary>
		void SaveSearch()
		{
			var extended = ActiveWorkspace == SearchFormWorkspace.Extended;
			var criteria = extended ? extendedSearchCriteriaEditor.Text : quickSearchCriteriaEditor.Text;
			if (string.IsNullOrEmpty(criteria) || Project == null) return;
			Project.ProjectSettings.SavedSearches.Add(new SavedSearch { Name = criteria, Criteria = criteria, IsExtended = extended });
			RefreshSavedSearches();
		}

		/// <summary>Runs the selected saved search as the kind of search that was saved; returns its result groups, or null.</summary>
		IList<SearchResultGroup> RunSavedSearch()
		{
			var extended = SelectedSavedSearch?.IsExtended == true;
			return ShowSavedSearch(extended ? SearchFormWorkspace.Extended : SearchFormWorkspace.Quick, extended ? extendedSearchCriteriaEditor : quickSearchCriteriaEditor, true);
		}

		/// <summary>Puts the selected saved search's text into a workspace and shows it; <paramref name="run"/> also runs the search and returns its result groups.</summary>
		IList<SearchResultGroup> ShowSavedSearch(SearchFormWorkspace workspace, UltraTextEditor criteriaEditor, bool run)
		{
			var savedSearch = SelectedSavedSearch;
			if (savedSearch == null) return null;
			criteriaEditor.Text = savedSearch.Criteria;
			workspaceTabControl.SelectedTab = workspaceTabControl.Tabs[workspace.ToString()];
			return run ? Search(savedSearch.Criteria, workspace == SearchFormWorkspace.Extended ? extendedSearchResultGroupsTree : quickSearchResultGroupsTree) : null;
		}

		/// <summary>Lets the user type a new name into the selected saved search's row.</summary>
		void RenameSavedSearch()
		{
			var row = savedSearchesUltraGrid.CurrentRow;
			if (SelectedSavedSearch == null || row == null) return;
			savedSearchesUltraGrid.CurrentCell = row.Cells[nameof(SavedSearch.Name)];
			savedSearchesUltraGrid.BeginEdit(true);
		}

		void DeleteSavedSearch()
		{
			var savedSearch = SelectedSavedSearch;
			if (savedSearch == null) return;
			Project.ProjectSettings.SavedSearches.Remove(savedSearch);
			RefreshSavedSearches();
		}

		/// <summary>Keeps the changed saved searches with the project and shows them afresh (the list tells the grid of no change).</summary>
		void RefreshSavedSearches()
		{
			SaveSavedSearches();
			savedSearchesUltraGrid.DataSource = null;
			savedSearchesUltraGrid.DataSource = Project?.ProjectSettings.SavedSearches;
			UpdateGui();
		}

		/// <summary>Writes the project's settings, which hold the saved searches, to the project.</summary>
		async void SaveSavedSearches()
		{
			try
			{
				if (Project != null) await Project.ProjectSettings.SaveAsync();
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>The row of the result grid that is active, or null.</summary>
		ReferenceTableDisplayItem GetSelectedDisplayItem() => searchResultsGrid.ActiveRow?.ListObject as ReferenceTableDisplayItem;

		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			switch (key)
			{
				case "OpenAssignedReference":
					{
						var reference = GetSelectedDisplayItem()?.Reference;
						if (reference == null) return;
						ProjectShell.PrimaryMainForm.ActiveReference = reference;
						Program.ActivateForm(ProjectShell.PrimaryMainForm);
					}
					return;

				case "OpenAssignedReferenceInNewWindow":
					{
						var reference = GetSelectedDisplayItem()?.Reference;
						if (reference == null) return;
						// Another window of the project (as ProjectShell opens its first), showing the reference.
						var mainForm = new MainForm();
						ProjectShell.RegisterAsyncMainForm(mainForm);
						mainForm.SetProjectShell(ProjectShell);
						mainForm.Show();
						mainForm.ActiveReference = reference;
					}
					return;
			}
			base.PerformCommand(key, tool, listToolItem, tag);
		}
	}
}
