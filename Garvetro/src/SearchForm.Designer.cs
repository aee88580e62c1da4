using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;

namespace ZenlaNia.Garvetro.Shell
{
	partial class SearchForm
	{
		IContainer components;
		ZenlaNia.Controls.ToolbarsManager toolbarsManager;
		UltraToolbarsDockArea _SearchForm_Toolbars_Dock_Area_Top;
		UltraTabControl workspaceTabControl;
		UltraTabPageControl quickSearchTabPage;
		UltraTabPageControl extendedSearchTabPage;
		UltraTabPageControl savedSearchesTabPage;
		UltraTextEditor quickSearchCriteriaEditor;
		Button quickSearchStartButton;
		UltraCheckEditor quickSearchMatchCaseCheckBox;
		UltraCheckEditor quickSearchMatchWholeWordCheckBox;
		UltraCheckEditor quickSearchMatchEquivalentCharactersCheckBox;
		UltraTree quickSearchResultGroupsTree;
		UltraTextEditor extendedSearchCriteriaEditor;
		Button extendedSearchStartButton;
		UltraCheckEditor extendedSearchMatchCaseCheckBox;
		UltraCheckEditor extendedSearchMatchWholeWordCheckBox;
		UltraCheckEditor extendedSearchMatchEquivalentCharactersCheckBox;
		UltraTree extendedSearchResultGroupsTree;
		ZenlaNia.Controls.UltraGrid savedSearchesUltraGrid;
		FlowLayoutPanel savedSearchesButtonPanel;
		Button executeSavedSeachButton;
		Button selectionSavedSearchButton;
		Button editSavedSearchesButton;
		Button renameSavedSearchButton;
		Button deleteSavedSearchButton;
		ZenlaNia.Controls.Label noSavedSearchesLabel;
		Button saveSavedSearchButton;
		ZenlaNia.Controls.UltraGrid searchResultsGrid;

		protected override void Dispose(bool disposing)
		{
			if (disposing) components?.Dispose();
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.components = new Container();
			var resultToolbar = new UltraToolbar("SearchResults");
			var openAssignedReference = new ButtonTool("OpenAssignedReference");
			var openAssignedReferenceInNewWindow = new ButtonTool("OpenAssignedReferenceInNewWindow");
			var citationPlaceholderMenu = new PopupMenuTool("CitationPlaceholderMenu");
			var insertPlaceholder = new ButtonTool("InsertPlaceholder");
			var insertPlaceholderAsFootnote = new ButtonTool("InsertPlaceholderAsFootnote");
			var copyPlaceholder = new ButtonTool("CopyPlaceholder");
			var quickSearchTab = new UltraTab();
			var extendedSearchTab = new UltraTab();
			var savedSearchesTab = new UltraTab();
			this.toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this._SearchForm_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
			this.workspaceTabControl = new UltraTabControl();
			this.quickSearchTabPage = new UltraTabPageControl();
			this.extendedSearchTabPage = new UltraTabPageControl();
			this.savedSearchesTabPage = new UltraTabPageControl();
			this.quickSearchCriteriaEditor = new UltraTextEditor();
			this.quickSearchStartButton = new Button();
			this.quickSearchMatchCaseCheckBox = new UltraCheckEditor();
			this.quickSearchMatchWholeWordCheckBox = new UltraCheckEditor();
			this.quickSearchMatchEquivalentCharactersCheckBox = new UltraCheckEditor();
			this.quickSearchResultGroupsTree = new UltraTree();
			this.extendedSearchCriteriaEditor = new UltraTextEditor();
			this.extendedSearchStartButton = new Button();
			this.extendedSearchMatchCaseCheckBox = new UltraCheckEditor();
			this.extendedSearchMatchWholeWordCheckBox = new UltraCheckEditor();
			this.extendedSearchMatchEquivalentCharactersCheckBox = new UltraCheckEditor();
			this.extendedSearchResultGroupsTree = new UltraTree();
			this.savedSearchesUltraGrid = new ZenlaNia.Controls.UltraGrid();
			this.savedSearchesButtonPanel = new FlowLayoutPanel();
			this.executeSavedSeachButton = new Button();
			this.selectionSavedSearchButton = new Button();
			this.editSavedSearchesButton = new Button();
			this.renameSavedSearchButton = new Button();
			this.deleteSavedSearchButton = new Button();
			this.noSavedSearchesLabel = new ZenlaNia.Controls.Label();
			this.saveSavedSearchButton = new Button();
			this.searchResultsGrid = new ZenlaNia.Controls.UltraGrid();
			((ISupportInitialize)this.toolbarsManager).BeginInit();
			((ISupportInitialize)this.workspaceTabControl).BeginInit();
			this.SuspendLayout();
			//
			// toolbarsManager
			//
			this.toolbarsManager.DockWithinContainer = this;
			this.toolbarsManager.DockWithinContainerBaseType = typeof(ProjectShellForm);
			openAssignedReference.SharedPropsInternal.Caption = "Open reference";
			openAssignedReferenceInNewWindow.SharedPropsInternal.Caption = "Open reference in new window";
			citationPlaceholderMenu.SharedPropsInternal.Caption = "Placeholder";
			insertPlaceholder.SharedPropsInternal.Caption = "Insert placeholder";
			insertPlaceholderAsFootnote.SharedPropsInternal.Caption = "Insert placeholder as footnote";
			copyPlaceholder.SharedPropsInternal.Caption = "Copy placeholder";
			citationPlaceholderMenu.Tools.AddRange(new ToolBase[] { new ButtonTool("InsertPlaceholder"), new ButtonTool("InsertPlaceholderAsFootnote"), new ButtonTool("CopyPlaceholder") });
			resultToolbar.DockedRow = 0;
			resultToolbar.NonInheritedTools.AddRange(new ToolBase[] { new ButtonTool("OpenAssignedReference"), new ButtonTool("OpenAssignedReferenceInNewWindow"), new PopupMenuTool("CitationPlaceholderMenu") });
			resultToolbar.Text = "SearchResults";
			this.toolbarsManager.Toolbars.AddRange(new UltraToolbar[] { resultToolbar });
			this.toolbarsManager.Tools.AddRange(new ToolBase[] { openAssignedReference, openAssignedReferenceInNewWindow, citationPlaceholderMenu, insertPlaceholder, insertPlaceholderAsFootnote, copyPlaceholder });
			//
			// _SearchForm_Toolbars_Dock_Area_Top
			//
			this._SearchForm_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
			this._SearchForm_Toolbars_Dock_Area_Top.Name = "_SearchForm_Toolbars_Dock_Area_Top";
			this._SearchForm_Toolbars_Dock_Area_Top.Size = new Size(900, 26);
			this._SearchForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
			//
			// quickSearchTabPage: criteria, start, options, result groups
			//
			this.quickSearchCriteriaEditor.Name = "quickSearchCriteriaEditor";
			this.quickSearchCriteriaEditor.Location = new Point(8, 8);
			this.quickSearchCriteriaEditor.Width = 250;
			this.quickSearchStartButton.Name = "quickSearchStartButton";
			this.quickSearchStartButton.Text = "Search";
			this.quickSearchStartButton.Location = new Point(266, 6);
			this.quickSearchMatchCaseCheckBox.Name = "quickSearchMatchCaseCheckBox";
			this.quickSearchMatchCaseCheckBox.Text = "Ignore case";
			this.quickSearchMatchCaseCheckBox.Location = new Point(8, 36);
			this.quickSearchMatchWholeWordCheckBox.Name = "quickSearchMatchWholeWordCheckBox";
			this.quickSearchMatchWholeWordCheckBox.Text = "Whole words";
			this.quickSearchMatchWholeWordCheckBox.Location = new Point(120, 36);
			this.quickSearchMatchEquivalentCharactersCheckBox.Name = "quickSearchMatchEquivalentCharactersCheckBox";
			this.quickSearchMatchEquivalentCharactersCheckBox.Text = "Equivalent characters";
			this.quickSearchMatchEquivalentCharactersCheckBox.Location = new Point(232, 36);
			this.quickSearchMatchEquivalentCharactersCheckBox.Width = 150;
			this.quickSearchResultGroupsTree.Name = "quickSearchResultGroupsTree";
			this.quickSearchResultGroupsTree.Location = new Point(8, 66);
			this.quickSearchResultGroupsTree.Size = new Size(340, 360);
			this.quickSearchResultGroupsTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.quickSearchTabPage.Controls.AddRange(new Control[] { this.quickSearchCriteriaEditor, this.quickSearchStartButton, this.quickSearchMatchCaseCheckBox, this.quickSearchMatchWholeWordCheckBox, this.quickSearchMatchEquivalentCharactersCheckBox, this.quickSearchResultGroupsTree });
			this.quickSearchTabPage.Name = "quickSearchTabPage";
			//
			// extendedSearchTabPage
			//
			this.extendedSearchCriteriaEditor.Name = "extendedSearchCriteriaEditor";
			this.extendedSearchCriteriaEditor.Location = new Point(8, 8);
			this.extendedSearchCriteriaEditor.Width = 250;
			this.extendedSearchStartButton.Name = "extendedSearchStartButton";
			this.extendedSearchStartButton.Text = "Search";
			this.extendedSearchStartButton.Location = new Point(266, 6);
			this.extendedSearchMatchCaseCheckBox.Name = "extendedSearchMatchCaseCheckBox";
			this.extendedSearchMatchCaseCheckBox.Text = "Ignore case";
			this.extendedSearchMatchCaseCheckBox.Location = new Point(8, 36);
			this.extendedSearchMatchWholeWordCheckBox.Name = "extendedSearchMatchWholeWordCheckBox";
			this.extendedSearchMatchWholeWordCheckBox.Text = "Whole words";
			this.extendedSearchMatchWholeWordCheckBox.Location = new Point(120, 36);
			this.extendedSearchMatchEquivalentCharactersCheckBox.Name = "extendedSearchMatchEquivalentCharactersCheckBox";
			this.extendedSearchMatchEquivalentCharactersCheckBox.Text = "Equivalent characters";
			this.extendedSearchMatchEquivalentCharactersCheckBox.Location = new Point(232, 36);
			this.extendedSearchMatchEquivalentCharactersCheckBox.Width = 150;
			this.extendedSearchResultGroupsTree.Name = "extendedSearchResultGroupsTree";
			this.extendedSearchResultGroupsTree.Location = new Point(8, 66);
			this.extendedSearchResultGroupsTree.Size = new Size(340, 360);
			this.extendedSearchResultGroupsTree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.extendedSearchTabPage.Controls.AddRange(new Control[] { this.extendedSearchCriteriaEditor, this.extendedSearchStartButton, this.extendedSearchMatchCaseCheckBox, this.extendedSearchMatchWholeWordCheckBox, this.extendedSearchMatchEquivalentCharactersCheckBox, this.extendedSearchResultGroupsTree });
			this.extendedSearchTabPage.Name = "extendedSearchTabPage";
			//
			// savedSearchesTabPage: the project's saved searches and their actions
			//
			this.executeSavedSeachButton.Name = "executeSavedSeachButton";
			this.executeSavedSeachButton.Text = "Run";
			this.selectionSavedSearchButton.Name = "selectionSavedSearchButton";
			this.selectionSavedSearchButton.Text = "Select";
			this.editSavedSearchesButton.Name = "editSavedSearchesButton";
			this.editSavedSearchesButton.Text = "Edit";
			this.renameSavedSearchButton.Name = "renameSavedSearchButton";
			this.renameSavedSearchButton.Text = "Rename";
			this.deleteSavedSearchButton.Name = "deleteSavedSearchButton";
			this.deleteSavedSearchButton.Text = "Delete";
			this.savedSearchesButtonPanel.Dock = DockStyle.Bottom;
			this.savedSearchesButtonPanel.Height = 34;
			// Grows to a second row when the five buttons do not fit in the tab's width.
			this.savedSearchesButtonPanel.AutoSize = true;
			this.savedSearchesButtonPanel.Controls.AddRange(new Control[] { this.executeSavedSeachButton, this.selectionSavedSearchButton, this.editSavedSearchesButton, this.renameSavedSearchButton, this.deleteSavedSearchButton });
			this.noSavedSearchesLabel.Name = "noSavedSearchesLabel";
			this.noSavedSearchesLabel.Text = "The project has no saved searches.";
			this.noSavedSearchesLabel.Dock = DockStyle.Top;
			this.savedSearchesUltraGrid.Name = "savedSearchesUltraGrid";
			this.savedSearchesUltraGrid.Dock = DockStyle.Fill;
			this.savedSearchesTabPage.Controls.AddRange(new Control[] { this.savedSearchesUltraGrid, this.noSavedSearchesLabel, this.savedSearchesButtonPanel });
			this.savedSearchesTabPage.Name = "savedSearchesTabPage";
			//
			// workspaceTabControl: one tab a workspace, keyed by SearchFormWorkspace
			//
			quickSearchTab.Key = nameof(SearchFormWorkspace.Quick);
			quickSearchTab.Text = "Quick search";
			quickSearchTab.TabPage = this.quickSearchTabPage;
			extendedSearchTab.Key = nameof(SearchFormWorkspace.Extended);
			extendedSearchTab.Text = "Extended search";
			extendedSearchTab.TabPage = this.extendedSearchTabPage;
			savedSearchesTab.Key = nameof(SearchFormWorkspace.SavedSearches);
			savedSearchesTab.Text = "Saved searches";
			savedSearchesTab.TabPage = this.savedSearchesTabPage;
			this.workspaceTabControl.Tabs.AddRange(new UltraTab[] { quickSearchTab, extendedSearchTab, savedSearchesTab });
			this.workspaceTabControl.Name = "workspaceTabControl";
			this.workspaceTabControl.Dock = DockStyle.Left;
			this.workspaceTabControl.Width = 380;
			//
			// saveSavedSearchButton
			//
			this.saveSavedSearchButton.Name = "saveSavedSearchButton";
			this.saveSavedSearchButton.Text = "Save search";
			this.saveSavedSearchButton.Dock = DockStyle.Bottom;
			//
			// searchResultsGrid: the references of the selected result group
			//
			this.searchResultsGrid.Name = "searchResultsGrid";
			this.searchResultsGrid.Dock = DockStyle.Fill;
			this.searchResultsGrid.ReadOnly = true;
			this.searchResultsGrid.MultiSelect = false;
			//
			// SearchForm
			//
			this.ClientSize = new Size(900, 520);
			this.Controls.Add(this.searchResultsGrid);
			this.Controls.Add(this.workspaceTabControl);
			this.Controls.Add(this.saveSavedSearchButton);
			this.Controls.Add(this._SearchForm_Toolbars_Dock_Area_Top);
			this.Name = "SearchForm";
			this.Text = "Search";
			((ISupportInitialize)this.workspaceTabControl).EndInit();
			((ISupportInitialize)this.toolbarsManager).EndInit();
			this.ResumeLayout(false);
		}
	}
}
