/*
 * Switches the main window into one of two workspaces, the knowledge organizer or the task
 * planner. Each method first stores the outgoing workspace's category settings and right-pane tab
 * in Program.Settings. It then sets pane widths, runs the target workspace's one-time
 * initialization if needed, and selects its explorer group and tab. Next it toggles toolbars,
 * menus and status-bar panels so the target workspace's tools show and the other workspaces' are
 * hidden. Toolbar changes run inside a batch update with toolbar events switched off, and a
 * finally block puts both states back. Each method ends by refreshing the preview immediately and
 * moving focus into the workspace grid.
 */
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Metadata;
//using ZenlaNia.Garvetro.Shell.Controls.Dialogs.TaskworldIntegration; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Controls.Dialogs.Update; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Controls.NewProjectWizard; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Garvetro.Shell.Controls.ProjectEvaluation; (a namespace no part has; nothing of it is used here)
using ZenlaNia.Controls;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;
//using ZenlaNia.Search; (a namespace no part has; nothing of it is used here)
//using ZenlaNia.Search.Filters; (a namespace no part has; nothing of it is used here)
using System.Linq;
using System.Windows.Forms;
//using INT = ZenlaNia.Garvetro.WordAddIn.Interop; (the Word add-in: in no part; nothing of it is used here)

namespace ZenlaNia.Garvetro.Shell
{
    public sealed partial class MainForm : ProjectShellForm, ISupportReferenceSelection
    {
        #region Methods

        /// <summary>
        /// Settings are saved only when leaving the reference editor; coming from the task planner,
        /// nothing of the outgoing workspace is stored here.
        /// </summary>
        private void ChangeToKnowledgeOrganizer()
        {
            if (ActiveWorkspace == MainFormWorkspace.ReferenceEditor)
            {
                // The category editor's settings are written only once the reference editor's
                // filter tabs have been initialized.
                if (_referenceEditorFilterTabsInitialized) referenceEditorCategoriesEditor.SaveSettings();
                Program.Settings.MainForm.ReferencesActiveRightPaneTab = ActiveRightPaneTab;
            }
            // Widths go through ScaleX, and the center panel's collapse threshold is kept equal to
            // its minimum expanded width so both use the same limit.
            ChangeLeftPaneMinExpandedWidth(200.ScaleX());
            CenterPaneMinExpandedWidth = 300.ScaleX();
            centerPanel.CollapseThreshold = CenterPaneMinExpandedWidth;
            // Initialization is deferred until the first switch to this workspace; the flag lets
            // later switches skip it.
            if (!_knowledgeOrganizerInitialized) InitializeKnowledgeOrganizer();

            // The explorer group and tab are looked up by the enum member's name, so those
            // collections must use keys that match MainFormWorkspace names.
            mainExplorerBar.SelectedGroup = mainExplorerBar.Groups[MainFormWorkspace.KnowledgeOrganizer.ToString()];
            mainTabControl.SelectedTab = mainTabControl.Tabs[MainFormWorkspace.KnowledgeOrganizer.ToString()];

            StateButtonTool button = (StateButtonTool)workspaceTBM.Tools["ShowKnowledgeOrganizer"];
            if (!button.Checked) button.Checked = true;
            RefreshKnowledgeOrganizerHeadingLabelText();
            // Passing null detaches any context menu from the heading label while this workspace
            // is shown.
            MainTBM.SetContextMenuUltra(headingLabel, null);

            // Restores the right-pane tab last stored for this workspace, calling
            // ChangeActiveRightPaneTab only when it differs from the current tab.
            if (ActiveRightPaneTab != Program.Settings.MainForm.KnowledgeOrganizerActiveRightPaneTab) ChangeActiveRightPaneTab(Program.Settings.MainForm.KnowledgeOrganizerActiveRightPaneTab);

            helpBox.ShowHelp(HelpContext.CitOrgEditor_Intro);

            ChangeSplitterLayout(Program.Settings.MainForm.KnowledgeActiveSplitterLayout);

            // When the reference navigation toolbar is docked in the outsourced panel, it is
            // undocked and the heading label is stretched from that panel's left edge to just
            // short of the form's right edge. For example, with Width 1000, Left 300 and a scale
            // of 1, the width becomes 1000 - 300 - 10 = 690.
            if (ReferenceEditorNavigationTBM.DockWithinContainer == outsourcedReferenceNavigationPanel)
            {
                ReferenceEditorNavigationTBM.DockWithinContainer = null;
                headingLabel.Left = outsourcedReferenceNavigationPanel.Left;
                headingLabel.Width = Width - headingLabel.Left - 10.ScaleX();
            }

            // Both states are captured so the finally block restores them as found. If a caller
            // already started an update, this method neither begins nor ends one, so it does not
            // close the caller's batch early.
            bool toolbarIsUpdating = MainTBM.IsUpdating;
            bool eventsIsEnabled = MainTBM.EventManager.AllEventsEnabled;
            try
            {
                if (!toolbarIsUpdating) MainTBM.BeginUpdate();
                // Events stay off while tools are shown, hidden and checked, so these changes do
                // not run tool handlers.
                MainTBM.EventManager.AllEventsEnabled = false;
                MainTBM.Toolbars["ReferenceEditor"].Visible = false;
                MainTBM.Toolbars["TaskPlanner"].Visible = false;
                MainTBM.Toolbars["KnowledgeOrganizer"].Visible = true;
                // Places the knowledge organizer toolbar in docked row 1.
                MainTBM.Toolbars["KnowledgeOrganizer"].DockedRow = 1;
                MainTBM.Tools["FileMenu"].SharedProps.Visible = false;
                MainTBM.Tools["FileMenuKnowledgeOrganizer"].SharedProps.Visible = true;
                MainTBM.Tools["FileMenuTaskPlanner"].SharedProps.Visible = false;
                MainTBM.Tools["EditMenu"].SharedProps.Visible = false;
                MainTBM.Tools["EditMenuKnowledgeOrganizer"].SharedProps.Visible = true;
                MainTBM.Tools["EditMenuTaskPlanner"].SharedProps.Visible = false;
                MainTBM.Tools["ViewMenu"].SharedProps.Visible = false;
                MainTBM.Tools["ViewMenuKnowledgeOrganizer"].SharedProps.Visible = true;
                MainTBM.Tools["ViewMenuTaskPlanner"].SharedProps.Visible = false;
                ((StateButtonTool)MainTBM.Tools["ShowKnowledgeOrganizer"]).Checked = true;
                MainTBM.Tools["ReferencesMenu"].SharedProps.Visible = false;
                MainTBM.Tools["KnowledgeItemsMenu"].SharedProps.Visible = true;
                MainTBM.Tools["TasksMenu"].SharedProps.Visible = false;
                MainTBM.Tools["CitationMenu"].SharedProps.Visible = true;
                MainTBM.Tools["SwitchCenterPaneVisibility"].SharedProps.Enabled = true;
                // Tool captions are localized for this workspace and its active filter tab after
                // the visibility changes and before events are re-enabled.
                LocalizeWorkspaceSpecificTools(MainFormWorkspace.KnowledgeOrganizer, ActiveKnowledgeOrganizerFilterTab);
            }
            finally
            {
                // Events are restored before EndUpdate and run even if a tool key lookup above
                // throws.
                MainTBM.EventManager.AllEventsEnabled = eventsIsEnabled;
                if (!toolbarIsUpdating) MainTBM.EndUpdate();
            }

            try
            {
                // Panel changes are batched, and EndUpdate sits in finally so the status bar is
                // released even if a panel key is not found.
                statusBar.BeginUpdate();
                statusBar.Panels["ClearFilter"].Visible = false;
                statusBar.Panels["NumberOfReferencesAll"].Visible = false;
                statusBar.Panels["NumberOfReferencesFiltered"].Visible = false;
                statusBar.Panels["NumberOfReferencesSelected"].Visible = false;
                statusBar.Panels["DueTasksPanel"].Visible = false;
                statusBar.Panels["OverdueTasksPanel"].Visible = false;
                statusBar.Panels["CitationStylePanel"].Visible = false;
                // Of the panels listed here, only the knowledge item counts stay visible.
                statusBar.Panels["NumberOfKnowledgeItemsAll"].Visible = true;
                statusBar.Panels["NumberOfKnowledgeItemsFiltered"].Visible = true;
                statusBar.Panels["NumberOfKnowledgeItemsSelected"].Visible = true;
                statusBar.Panels["NumberOfTasksAll"].Visible = false;
                statusBar.Panels["NumberOfTasksDone"].Visible = false;
                statusBar.Panels["NumberOfTasksNotDone"].Visible = false;
                statusBar.Panels["NumberOfTasksFiltered"].Visible = false;
                statusBar.Panels["NumberOfTasksSelected"].Visible = false;
            }
            finally
            {
                statusBar.EndUpdate();
            }
            // Redraws the preview at once with bypassDelay instead of waiting for any delay;
            // prepare is false.
            RefreshPreview(prepare: false, bypassDelay: true);

            // Focus moves to the grid only when neither the explorer container, the grid nor the
            // help box already holds it, so a user working in one of those keeps their place.
            if (!explorerBarKnowledgeContainer.ContainsFocus && !knowledgeOrganizerGrid.ContainsFocus && !helpBox.ContainsFocus)
            {
                knowledgeOrganizerGrid.Select();
            }
        }

        /// <summary>
        /// Unlike the knowledge organizer switch, this one also stores state when leaving the
        /// knowledge organizer, and it forces the right pane to quick help instead of restoring a
        /// stored tab.
        /// </summary>
        private void ChangeToTaskPlanner()
        {
            if (ActiveWorkspace == MainFormWorkspace.ReferenceEditor)
            {
                if (_referenceEditorFilterTabsInitialized) referenceEditorCategoriesEditor.SaveSettings();
                Program.Settings.MainForm.ReferencesActiveRightPaneTab = ActiveRightPaneTab;
            }

            else if (ActiveWorkspace == MainFormWorkspace.KnowledgeOrganizer)
            {
                // Unlike the reference editor branch, no initialization flag guards this save.
                knowledgeOrganizerCategoriesEditor.SaveSettings();
                Program.Settings.MainForm.KnowledgeOrganizerActiveRightPaneTab = ActiveRightPaneTab;
            }
            // The left pane needs 250 scaled units here, against 200 in the knowledge organizer.
            ChangeLeftPaneMinExpandedWidth(250.ScaleX());
            CenterPaneMinExpandedWidth = 300.ScaleX();
            centerPanel.CollapseThreshold = CenterPaneMinExpandedWidth;
            // As with the knowledge organizer, setup runs only on the first switch to the task
            // planner.
            if (!_taskPlannerInitialized) InitializeTaskPlanner();

            mainExplorerBar.SelectedGroup = mainExplorerBar.Groups[MainFormWorkspace.TaskPlanner.ToString()];
            mainTabControl.SelectedTab = mainTabControl.Tabs[MainFormWorkspace.TaskPlanner.ToString()];

            StateButtonTool button = (StateButtonTool)workspaceTBM.Tools["ShowTaskPlanner"];
            if (!button.Checked) button.Checked = true;
            RefreshTaskPlannerHeadingLabelText();
            MainTBM.SetContextMenuUltra(headingLabel, null);
            // The right pane is always set to quick help here, whatever tab was active before.
            ActiveRightPaneTab = RightPaneTab.QuickHelp;
            helpBox.ShowHelp(HelpContext.TaskPlanner_Intro);

            // The splitter layout comes from the task planner's own stored setting.
            ChangeSplitterLayout(Program.Settings.MainForm.TaskPlannerActiveSplitterLayout);
            // Same undocking and heading label stretch as in the knowledge organizer switch, e.g.
            // Width 1000 and Left 300 give 690 at a scale of 1.
            if (ReferenceEditorNavigationTBM.DockWithinContainer == outsourcedReferenceNavigationPanel)
            {
                ReferenceEditorNavigationTBM.DockWithinContainer = null;
                headingLabel.Left = outsourcedReferenceNavigationPanel.Left;
                headingLabel.Width = Width - headingLabel.Left - 10.ScaleX();
            }

            // Captured so nested calls do not end an update the caller started.
            bool toolbarIsUpdating = MainTBM.IsUpdating;
            bool eventsIsEnabled = MainTBM.EventManager.AllEventsEnabled;
            try
            {
                if (!toolbarIsUpdating) MainTBM.BeginUpdate();
                MainTBM.EventManager.AllEventsEnabled = false;
                MainTBM.Toolbars["ReferenceEditor"].Visible = false;
                MainTBM.Toolbars["KnowledgeOrganizer"].Visible = false;
                MainTBM.Toolbars["TaskPlanner"].Visible = true;
                // Places the task planner toolbar in docked row 1.
                MainTBM.Toolbars["TaskPlanner"].DockedRow = 1;
                MainTBM.Tools["FileMenu"].SharedProps.Visible = false;
                MainTBM.Tools["FileMenuKnowledgeOrganizer"].SharedProps.Visible = false;
                MainTBM.Tools["FileMenuTaskPlanner"].SharedProps.Visible = true;
                MainTBM.Tools["EditMenu"].SharedProps.Visible = false;
                MainTBM.Tools["EditMenuKnowledgeOrganizer"].SharedProps.Visible = false;
                MainTBM.Tools["EditMenuTaskPlanner"].SharedProps.Visible = true;
                MainTBM.Tools["ViewMenu"].SharedProps.Visible = false;
                MainTBM.Tools["ViewMenuKnowledgeOrganizer"].SharedProps.Visible = false;
                MainTBM.Tools["ViewMenuTaskPlanner"].SharedProps.Visible = true;
                ((StateButtonTool)MainTBM.Tools["ShowTaskPlanner"]).Checked = true;
                MainTBM.Tools["ReferencesMenu"].SharedProps.Visible = false;
                MainTBM.Tools["KnowledgeItemsMenu"].SharedProps.Visible = false;
                MainTBM.Tools["TasksMenu"].SharedProps.Visible = true;
                MainTBM.Tools["CitationMenu"].SharedProps.Visible = false;
                // The center pane visibility switch is disabled while the task planner is shown.
                MainTBM.Tools["SwitchCenterPaneVisibility"].SharedProps.Enabled = false;
                LocalizeWorkspaceSpecificTools(MainFormWorkspace.TaskPlanner, ActiveKnowledgeOrganizerFilterTab);
            }
            finally
            {
                MainTBM.EventManager.AllEventsEnabled = eventsIsEnabled;
                if (!toolbarIsUpdating) MainTBM.EndUpdate();
            }

            // The preview tools are refreshed and the splitter panes localized here, two steps
            // that the knowledge organizer switch does not take.
            RefreshRightPanePreviewTools();
            LocalizeSplitterPanes(MainFormWorkspace.TaskPlanner, ActiveKnowledgeOrganizerFilterTab);
            try
            {
                statusBar.BeginUpdate();
                statusBar.Panels["ClearFilter"].Visible = false;
                statusBar.Panels["NumberOfReferencesAll"].Visible = false;
                statusBar.Panels["NumberOfReferencesFiltered"].Visible = false;
                statusBar.Panels["NumberOfReferencesSelected"].Visible = false;
                statusBar.Panels["DueTasksPanel"].Visible = false;
                statusBar.Panels["OverdueTasksPanel"].Visible = false;
                statusBar.Panels["CitationStylePanel"].Visible = false;
                statusBar.Panels["NumberOfKnowledgeItemsAll"].Visible = false;
                statusBar.Panels["NumberOfKnowledgeItemsFiltered"].Visible = false;
                statusBar.Panels["NumberOfKnowledgeItemsSelected"].Visible = false;
                // Of the panels listed here, only the five task counts stay visible.
                statusBar.Panels["NumberOfTasksAll"].Visible = true;
                statusBar.Panels["NumberOfTasksDone"].Visible = true;
                statusBar.Panels["NumberOfTasksNotDone"].Visible = true;
                statusBar.Panels["NumberOfTasksFiltered"].Visible = true;
                statusBar.Panels["NumberOfTasksSelected"].Visible = true;
            }
            finally
            {
                statusBar.EndUpdate();
            }
            // The preview is refreshed at once, skipping any delay.
            RefreshPreview(prepare: false, bypassDelay: true);

            // Focus moves to the task grid only when none of these three controls already holds
            // it.
            if (!explorerBarTaskPlannerContainer.ContainsFocus && !taskPlannerGrid.ContainsFocus && !helpBox.ContainsFocus)
            {
                taskPlannerGrid.Select();
            }
        }
        #endregion
    }
}
