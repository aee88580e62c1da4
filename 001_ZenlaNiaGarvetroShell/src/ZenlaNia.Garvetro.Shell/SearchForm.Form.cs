using System;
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

		/// <summary>Searches the project's references for the text and lists the result groups in the tree; the first is selected.</summary>
		void Search(string criteria, UltraTree resultGroupsTree)
		{
			resultGroupsTree.Nodes.Clear();
			_displayItems.Load(null);
			foreach (var group in QueryEngine.Search(Project?.References, criteria))
				resultGroupsTree.Nodes.Add(new UltraTreeNode(group.Field.PropertyName, group.ToString()) { Tag = group });
			if (resultGroupsTree.Nodes.Count != 0) resultGroupsTree.ActiveNode = resultGroupsTree.Nodes[0];
			UpdateGui();
		}

		void ShowResultGroup(UltraTree resultGroupsTree)
		{
			_displayItems.Load((resultGroupsTree.ActiveNode?.Tag as SearchResultGroup)?.References);
			UpdateToolbars();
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
			}
			base.PerformCommand(key, tool, listToolItem, tag);
		}
	}
}
