/*
 * Refreshes the search form's controls and toolbar tools from the query options, the active
 * workspace, the saved-search grid selection and the project's edit permission. UpdateGui sets the
 * check boxes and buttons, and UpdateToolbars enables tools from the active result tree and the
 * primary main form's commands. Each calls its base implementation only after its own updates.
 */
using System.Linq;
using ZenlaNia.Garvetro;
using Infragistics.Win.UltraWinTree;
using ZenlaNia.Garvetro.Search;
using ZenlaNia.Controls;
using Infragistics.Win.UltraWinEditors;
using ZenlaNia.Garvetro.Search.Events;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Shared;
using ZenlaNia.Garvetro.Shell.Events;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Shell.Controls.Menus;
using ZenlaNia.WordProcessing;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class SearchForm : ProjectShellForm
	{
		#region Methods

		protected override void UpdateGui()
		{
			try
			{
				// Only Edit permission counts here. It gates deleting and renaming saved searches;
				// the other saved-search buttons need only a selection.
				bool permissionResolved = this.Project.DesktopProjectConfiguration.Permissions.PermissionResolved == ProjectPermissionResolved.Edit;

				// The flag stays false while control values are assigned below, and the finally
				// block restores it even if an assignment throws.
				this._eventsEnabled = false;
				this.quickSearchMatchCaseCheckBox.Checked = !QueryEngine.MatchCase;
				this.extendedSearchMatchCaseCheckBox.Checked = !QueryEngine.MatchCase;
				this.quickSearchMatchWholeWordCheckBox.Checked = QueryEngine.MatchWholeWord;
				this.extendedSearchMatchWholeWordCheckBox.Checked = QueryEngine.MatchWholeWord;
				this.quickSearchMatchEquivalentCharactersCheckBox.Checked = QueryEngine.MatchEquivalentCharacters;
				this.extendedSearchMatchEquivalentCharactersCheckBox.Checked = QueryEngine.MatchEquivalentCharacters;
				this.quickSearchStartButton.Enabled = !string.IsNullOrEmpty(this.quickSearchCriteriaEditor.Text);

				// A workspace value with no case here leaves the save button's visibility
				// unchanged.
				switch (ActiveWorkspace)
				{
					case SearchFormWorkspace.Extended:
						this.saveSavedSearchButton.Visible = extendedSearchCriteriaEditor.Text.Length > 0;
						break;
					case SearchFormWorkspace.Quick:
						this.saveSavedSearchButton.Visible = quickSearchCriteriaEditor.Text.Length > 0;
						break;
					case SearchFormWorkspace.SavedSearches:
						this.saveSavedSearchButton.Visible = false;
						break;
				}

				// Because && binds tighter than ||, either a selected active row or an active cell
				// that is not in edit mode counts as a selection, but only when saved searches
				// exist.
				var hasSelectedSavedSearch = this.Project.ProjectSettings.SavedSearches.Any() &&
				                             (this.savedSearchesUltraGrid.ActiveRow != null &&
				                              this.savedSearchesUltraGrid.ActiveRow.Selected ||
				                              this.savedSearchesUltraGrid.ActiveCell != null &&
				                              !this.savedSearchesUltraGrid.ActiveCell.IsInEditMode);

				// On bools, & evaluates both sides and gives the same result as && here.
				this.deleteSavedSearchButton.Enabled = permissionResolved & hasSelectedSavedSearch;
				this.editSavedSearchesButton.Enabled = hasSelectedSavedSearch;
				this.executeSavedSeachButton.Enabled = hasSelectedSavedSearch;
				this.renameSavedSearchButton.Enabled = permissionResolved & hasSelectedSavedSearch;
				this.selectionSavedSearchButton.Enabled = hasSelectedSavedSearch;
				this.noSavedSearchesLabel.Visible = !this.Project.ProjectSettings.SavedSearches.Any();
			}
			finally
			{
				this._eventsEnabled = true;
			}

			base.UpdateGui();
		}

		protected override void UpdateToolbars()
		{
			UltraTree activeTree;
			// Every workspace other than Extended, including SavedSearches, reads the quick search
			// tree.
			switch (ActiveWorkspace)
			{
				case SearchFormWorkspace.Extended:
					activeTree = this.extendedSearchResultGroupsTree;
					break;
				default:
					activeTree = this.quickSearchResultGroupsTree;
					break;
			}

			// With no active node, the null-conditional yields null and the type test is false.
			var resultTreeIsSelected = activeTree.ActiveNode?.Tag is SearchResultGroup;

			if (resultTreeIsSelected)
			{
				var displayItem = GetSelectedDisplayItem();
				// Both reference tools are enabled only when a display item exists and it has a
				// non-null Reference.
				var enabled = displayItem != null && !(displayItem.Reference is null);
				this.toolbarsManager.Tools["OpenAssignedReference"].SharedProps.Enabled = enabled;
				this.toolbarsManager.Tools["OpenAssignedReferenceInNewWindow"].SharedProps.Enabled = enabled;
			}
			else
			{
				this.toolbarsManager.Tools["OpenAssignedReference"].SharedProps.Enabled = false;
				this.toolbarsManager.Tools["OpenAssignedReferenceInNewWindow"].SharedProps.Enabled = false;
			}

			this.toolbarsManager.Tools["CitationPlaceholderMenu"].SharedProps.Visible = this.ProjectShell.PrimaryMainForm.IsCommandEnabled(MainFormCommand.CitationPlaceholderMenu);
			this.toolbarsManager.Tools["InsertPlaceholder"].SharedProps.Enabled = this.ProjectShell.PrimaryMainForm.IsCommandEnabled(MainFormCommand.InsertPlaceholder);
			this.toolbarsManager.Tools["InsertPlaceholderAsFootnote"].SharedProps.Enabled = this.ProjectShell.PrimaryMainForm.IsCommandEnabled(MainFormCommand.InsertPlaceholderAsFootnote);
			this.toolbarsManager.Tools["CopyPlaceholder"].SharedProps.Enabled = this.ProjectShell.PrimaryMainForm.IsCommandEnabled(MainFormCommand.CopyPlaceholder);
			// The tool's enabled state comes from the main form, but it is shown only when the
			// preferred editor type is not Dynamic.
			this.toolbarsManager.Tools["CopyPlaceholder"].SharedProps.Visible = Program.PreferredTextEditor.EditorType != AddressableTextEditorType.Dynamic;

			base.UpdateToolbars();
		}

		#endregion
	}
}
