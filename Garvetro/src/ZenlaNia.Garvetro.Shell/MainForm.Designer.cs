using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinExplorerBar;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

namespace ZenlaNia.Garvetro.Shell
{
	partial class MainForm
	{
		IContainer components;
		ZenlaNia.Controls.ToolbarsManager MainTBM;
		UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Top;
		UltraStatusBar statusBar;
		ZenlaNia.Controls.Label headingLabel;
		ListView referenceListView;
		// The workspaces: the navigation (left), the list (center) and the preview or quick help (right).
		ZenlaNia.Controls.ToolbarsManager workspaceTBM;
		ZenlaNia.Controls.ToolbarsManager ReferenceEditorNavigationTBM;
		ZenlaNia.Controls.ToolbarsManager RightPaneTBM;
		Panel leftPanel;
		CollapsiblePanel centerPanel;
		Panel rightPanel;
		Panel headingPanel;
		Panel outsourcedReferenceNavigationPanel;
		UltraExplorerBar mainExplorerBar;
		UltraExplorerBarContainerControl explorerBarReferenceEditorContainer;
		UltraExplorerBarContainerControl explorerBarKnowledgeContainer;
		UltraExplorerBarContainerControl explorerBarTaskPlannerContainer;
		CategoriesEditor referenceEditorCategoriesEditor;
		CategoriesEditor knowledgeOrganizerCategoriesEditor;
		ZenlaNia.Controls.TabControl mainTabControl;
		ListView knowledgeOrganizerGrid;
		ListView taskPlannerGrid;
		ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox helpBox;
		Panel previewPanel;
		internal ZenlaNia.Garvetro.Shell.Controls.Preview.PreviewControl _previewControl;

		protected override void Dispose(bool disposing)
		{
			if (disposing) components?.Dispose();
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.components = new Container();
			var mainMenuBar = new UltraToolbar("MainMenu");
			var fileMenu = new PopupMenuTool("FileMenu");
			var fileMenuCloseProject = new ButtonTool("FileCloseProject");
			var fileMenuExit = new ButtonTool("FileExit");
			var fileCloseProjectTool = new ButtonTool("FileCloseProject");
			var fileExitTool = new ButtonTool("FileExit");
			var windowMenu = new PopupMenuTool("WindowMenu");
			var windowMenuWindowList = new ListTool("WindowList");
			var windowListTool = new ListTool("WindowList");
			var numberOfReferencesAllPanel = new UltraStatusPanel();
			this.MainTBM = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this._MainForm_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
			this.statusBar = new UltraStatusBar();
			this.headingLabel = new ZenlaNia.Controls.Label();
			this.referenceListView = new ListView();
			this.workspaceTBM = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this.ReferenceEditorNavigationTBM = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this.RightPaneTBM = new ZenlaNia.Controls.ToolbarsManager(this.components);
			this.leftPanel = new Panel();
			this.centerPanel = new CollapsiblePanel();
			this.rightPanel = new Panel();
			this.headingPanel = new Panel();
			this.outsourcedReferenceNavigationPanel = new Panel();
			this.mainExplorerBar = new UltraExplorerBar();
			this.explorerBarReferenceEditorContainer = new UltraExplorerBarContainerControl();
			this.explorerBarKnowledgeContainer = new UltraExplorerBarContainerControl();
			this.explorerBarTaskPlannerContainer = new UltraExplorerBarContainerControl();
			this.referenceEditorCategoriesEditor = new CategoriesEditor(settings => settings.ReferenceEditorExpandedCategories);
			this.knowledgeOrganizerCategoriesEditor = new CategoriesEditor(settings => settings.KnowledgeOrganizerExpandedCategories);
			this.mainTabControl = new ZenlaNia.Controls.TabControl();
			this.knowledgeOrganizerGrid = new ListView();
			this.taskPlannerGrid = new ListView();
			this.helpBox = new ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox();
			this.previewPanel = new Panel();
			this._previewControl = new ZenlaNia.Garvetro.Shell.Controls.Preview.PreviewControl();
			((ISupportInitialize)this.MainTBM).BeginInit();
			this.SuspendLayout();
			//
			// MainTBM
			//
			this.MainTBM.DockWithinContainer = this;
			this.MainTBM.DockWithinContainerBaseType = typeof(ProjectShellForm);
			fileMenu.SharedPropsInternal.Caption = "&File";
			fileMenu.Tools.AddRange(new ToolBase[] { fileMenuCloseProject, fileMenuExit });
			fileMenuExit.InstanceProps.IsFirstInGroup = true;
			mainMenuBar.IsMainMenuBar = true;
			mainMenuBar.DockedRow = 0;
			windowMenu.SharedPropsInternal.Caption = "&Window";
			windowMenu.Tools.AddRange(new ToolBase[] { windowMenuWindowList });
			mainMenuBar.NonInheritedTools.AddRange(new ToolBase[] { fileMenu });
			mainMenuBar.Text = "MainMenu";
			this.MainTBM.Toolbars.AddRange(new UltraToolbar[] { mainMenuBar });
			fileCloseProjectTool.SharedPropsInternal.Caption = "&Close project";
			fileExitTool.SharedPropsInternal.Caption = "E&xit";
			this.MainTBM.Tools.AddRange(new ToolBase[] { fileMenu, fileCloseProjectTool, fileExitTool, windowMenu, windowListTool });
			// Each workspace has its own File, Edit and View menu, its item menu and its toolbar; the switches show one set.
			this.MainTBM.OptionSets.Add(new OptionSet("Workspace") { AllowAllUp = false });
			foreach (var workspace in new[] { "", "KnowledgeOrganizer", "TaskPlanner" })
			{
				if (workspace.Length != 0)
				{
					var workspaceFileMenu = new PopupMenuTool("FileMenu" + workspace);
					workspaceFileMenu.SharedPropsInternal.Caption = "&File";
					workspaceFileMenu.SharedPropsInternal.Visible = false;
					workspaceFileMenu.Tools.AddRange(new ToolBase[] { new ButtonTool("FileCloseProject"), new ButtonTool("FileExit") });
					this.MainTBM.Tools.Add(workspaceFileMenu);
					mainMenuBar.NonInheritedTools.Add(new PopupMenuTool("FileMenu" + workspace));
				}
				var editMenu = new PopupMenuTool("EditMenu" + workspace);
				editMenu.SharedPropsInternal.Caption = "&Edit";
				// Each workspace's Edit menu opens the project's search; the knowledge organizer's also the selected knowledge item's form.
				editMenu.Tools.Add(new ButtonTool("Search"));
				if (workspace == "KnowledgeOrganizer") editMenu.Tools.Add(new ButtonTool("EditItem"));
				editMenu.SharedPropsInternal.Visible = workspace.Length == 0;
				var viewMenu = new PopupMenuTool("ViewMenu" + workspace);
				viewMenu.SharedPropsInternal.Caption = "&View";
				viewMenu.SharedPropsInternal.Visible = workspace.Length == 0;
				viewMenu.Tools.AddRange(new ToolBase[] { new StateButtonTool("ShowReferenceEditor", "Workspace"), new StateButtonTool("ShowKnowledgeOrganizer", "Workspace"), new StateButtonTool("ShowTaskPlanner", "Workspace"), new ButtonTool("SwitchCenterPaneVisibility") });
				this.MainTBM.Tools.AddRange(new ToolBase[] { editMenu, viewMenu });
				mainMenuBar.NonInheritedTools.AddRange(new ToolBase[] { new PopupMenuTool("EditMenu" + workspace), new PopupMenuTool("ViewMenu" + workspace) });
			}
			var showReferenceEditorTool = new StateButtonTool("ShowReferenceEditor", "Workspace");
			showReferenceEditorTool.SharedPropsInternal.Caption = "&References";
			showReferenceEditorTool.Checked = true;
			var showKnowledgeOrganizerTool = new StateButtonTool("ShowKnowledgeOrganizer", "Workspace");
			showKnowledgeOrganizerTool.SharedPropsInternal.Caption = "&Knowledge organizer";
			var showTaskPlannerTool = new StateButtonTool("ShowTaskPlanner", "Workspace");
			showTaskPlannerTool.SharedPropsInternal.Caption = "&Task planner";
			var switchCenterPaneVisibilityTool = new ButtonTool("SwitchCenterPaneVisibility");
			switchCenterPaneVisibilityTool.SharedPropsInternal.Caption = "Show or hide the reference list";
			var searchTool = new ButtonTool("Search");
			searchTool.SharedPropsInternal.Caption = "Search...";
			this.MainTBM.Tools.AddRange(new ToolBase[] { showReferenceEditorTool, showKnowledgeOrganizerTool, showTaskPlannerTool, switchCenterPaneVisibilityTool, searchTool });
			foreach (var itemMenuKey in new[] { "ReferencesMenu", "KnowledgeItemsMenu", "TasksMenu", "CitationMenu" })
			{
				var itemMenu = new PopupMenuTool(itemMenuKey);
				itemMenu.SharedPropsInternal.Caption = itemMenuKey == "ReferencesMenu" ? "&References" : itemMenuKey == "KnowledgeItemsMenu" ? "&Knowledge items" : itemMenuKey == "TasksMenu" ? "&Tasks" : "&Citation";
				itemMenu.SharedPropsInternal.Visible = itemMenuKey == "ReferencesMenu" || itemMenuKey == "CitationMenu";
				this.MainTBM.Tools.Add(itemMenu);
				mainMenuBar.NonInheritedTools.Add(new PopupMenuTool(itemMenuKey));
			}
			// The item menus' screens: publications (F7 as in the format publication form), the reference table, the export
			// wizard, the macro editor, a new text knowledge item and the selected one's form, the citation style editor.
			var showPublicationAssistantTool = new ButtonTool("ShowPublicationAssistant");
			showPublicationAssistantTool.SharedPropsInternal.Caption = "Publication assistant";
			showPublicationAssistantTool.SharedPropsInternal.Shortcut = Shortcut.F7;
			var showTeXPublicationTool = new ButtonTool("ShowTeXPublicationForm");
			showTeXPublicationTool.SharedPropsInternal.Caption = "TeX publication";
			var showReferenceTableTool = new ButtonTool("ShowReferenceTable");
			showReferenceTableTool.SharedPropsInternal.Caption = "Reference table";
			var exportReferencesTool = new ButtonTool("ExportReferences");
			exportReferencesTool.SharedPropsInternal.Caption = "Export references...";
			var showMacroEditorTool = new ButtonTool("ShowMacroEditorForm");
			showMacroEditorTool.SharedPropsInternal.Caption = "Macro editor";
			var newThoughtTextTool = new ButtonTool("NewThoughtText");
			newThoughtTextTool.SharedPropsInternal.Caption = "New text knowledge item";
			var editItemTool = new ButtonTool("EditItem");
			editItemTool.SharedPropsInternal.Caption = "Edit...";
			var editCurrentCitationStyleTool = new ButtonTool("EditCurrentCitationStyle");
			editCurrentCitationStyleTool.SharedPropsInternal.Caption = "Edit the citation style...";
			this.MainTBM.Tools.AddRange(new ToolBase[] { showPublicationAssistantTool, showTeXPublicationTool, showReferenceTableTool, exportReferencesTool, showMacroEditorTool, newThoughtTextTool, editItemTool, editCurrentCitationStyleTool });
			((PopupMenuTool)this.MainTBM.Tools["CitationMenu"]).Tools.AddRange(new ToolBase[] { new ButtonTool("ShowPublicationAssistant"), new ButtonTool("ShowTeXPublicationForm"), new ButtonTool("EditCurrentCitationStyle") });
			((PopupMenuTool)this.MainTBM.Tools["ReferencesMenu"]).Tools.AddRange(new ToolBase[] { new ButtonTool("ShowReferenceTable"), new ButtonTool("ExportReferences"), new ButtonTool("ShowMacroEditorForm") });
			((PopupMenuTool)this.MainTBM.Tools["KnowledgeItemsMenu"]).Tools.AddRange(new ToolBase[] { new ButtonTool("NewThoughtText"), new ButtonTool("EditItem") });
			foreach (var workspace in new[] { "ReferenceEditor", "KnowledgeOrganizer", "TaskPlanner" })
			{
				var workspaceToolbar = new UltraToolbar(workspace) { DockedRow = 1, Visible = workspace == "ReferenceEditor" };
				workspaceToolbar.NonInheritedTools.AddRange(new ToolBase[] { new StateButtonTool("ShowReferenceEditor", "Workspace"), new StateButtonTool("ShowKnowledgeOrganizer", "Workspace"), new StateButtonTool("ShowTaskPlanner", "Workspace"), new ButtonTool("SwitchCenterPaneVisibility") });
				if (workspace == "ReferenceEditor") workspaceToolbar.NonInheritedTools.Add(new ButtonTool("Search"));
				this.MainTBM.Toolbars.Add(workspaceToolbar);
			}
			// Each workspace shows its own File, Edit and View menus first (the others' are hidden), its item menus, then Window.
			mainMenuBar.NonInheritedTools.Add(windowMenu);
			//
			// _MainForm_Toolbars_Dock_Area_Top
			//
			this._MainForm_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
			this._MainForm_Toolbars_Dock_Area_Top.Name = "_MainForm_Toolbars_Dock_Area_Top";
			this._MainForm_Toolbars_Dock_Area_Top.Size = new Size(900, 26);
			this._MainForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.MainTBM;
			//
			// headingLabel
			//
			this.headingLabel.Dock = DockStyle.Fill;
			this.headingLabel.Height = 28;
			this.headingLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.headingLabel.Text = "References";
			this.headingLabel.Name = "headingLabel";
			//
			// referenceListView
			//
			this.referenceListView.Dock = DockStyle.Fill;
			this.referenceListView.View = View.List;
			this.referenceListView.FullRowSelect = true;
			this.referenceListView.Name = "referenceListView";
			//
			// statusBar
			//
			numberOfReferencesAllPanel.Key = "NumberOfReferencesAll";
			numberOfReferencesAllPanel.SizingMode = PanelSizingMode.Automatic;
			this.statusBar.Panels.AddRange(new UltraStatusPanel[] { numberOfReferencesAllPanel });
			// The counters of the other workspaces are hidden until their workspace is shown.
			foreach (var key in new[] { "ClearFilter", "NumberOfReferencesFiltered", "NumberOfReferencesSelected", "DueTasksPanel", "OverdueTasksPanel", "CitationStylePanel", "NumberOfKnowledgeItemsAll", "NumberOfKnowledgeItemsFiltered", "NumberOfKnowledgeItemsSelected", "NumberOfTasksAll", "NumberOfTasksDone", "NumberOfTasksNotDone", "NumberOfTasksFiltered", "NumberOfTasksSelected" })
				this.statusBar.Panels.Add(new UltraStatusPanel { Key = key, SizingMode = PanelSizingMode.Automatic, Visible = !key.StartsWith("NumberOfKnowledgeItems") && !key.StartsWith("NumberOfTasks") && key != "ClearFilter" });
			this.statusBar.Panels["ClearFilter"].Style = PanelStyle.Button;
			this.statusBar.Panels["ClearFilter"].Text = ZenlaNia.Resources.Tools.ResourceManager.GetString("ClearFilter", ZenlaNia.Resources.Tools.Culture);
			this.statusBar.Name = "statusBar";
			//
			// MainForm
			//
			// headingPanel: the heading, and at its right the reference navigation toolbar while the references are shown
			//
			this.outsourcedReferenceNavigationPanel.Dock = DockStyle.Right;
			this.outsourcedReferenceNavigationPanel.Width = 160;
			this.outsourcedReferenceNavigationPanel.Name = "outsourcedReferenceNavigationPanel";
			this.headingPanel.Dock = DockStyle.Top;
			this.headingPanel.Height = 28;
			this.headingPanel.Controls.Add(this.headingLabel);
			this.headingPanel.Controls.Add(this.outsourcedReferenceNavigationPanel);
			var previousReference = new ButtonTool("PreviousReference");
			previousReference.SharedPropsInternal.Caption = "Previous";
			var nextReference = new ButtonTool("NextReference");
			nextReference.SharedPropsInternal.Caption = "Next";
			var navigationToolbar = new UltraToolbar("ReferenceEditorNavigation");
			navigationToolbar.NonInheritedTools.AddRange(new ToolBase[] { new ButtonTool("PreviousReference"), new ButtonTool("NextReference") });
			this.ReferenceEditorNavigationTBM.Tools.AddRange(new ToolBase[] { previousReference, nextReference });
			this.ReferenceEditorNavigationTBM.Toolbars.Add(navigationToolbar);
			this.ReferenceEditorNavigationTBM.DockWithinContainer = this.outsourcedReferenceNavigationPanel;
			//
			// leftPanel: the explorer bar with a group (and a categories editor) per workspace, the workspace switches below
			//
			this.referenceEditorCategoriesEditor.Name = "referenceEditorCategoriesEditor";
			this.knowledgeOrganizerCategoriesEditor.Name = "knowledgeOrganizerCategoriesEditor";
			this.explorerBarReferenceEditorContainer.Controls.Add(this.referenceEditorCategoriesEditor);
			this.explorerBarKnowledgeContainer.Controls.Add(this.knowledgeOrganizerCategoriesEditor);
			this.mainExplorerBar.Dock = DockStyle.Fill;
			this.mainExplorerBar.Name = "mainExplorerBar";
			this.mainExplorerBar.Groups.AddRange(new UltraExplorerBarGroup[]
			{
				new UltraExplorerBarGroup("ReferenceEditor") { Text = "Categories", Container = this.explorerBarReferenceEditorContainer },
				new UltraExplorerBarGroup("KnowledgeOrganizer") { Text = "Categories", Container = this.explorerBarKnowledgeContainer },
				new UltraExplorerBarGroup("TaskPlanner") { Text = "Tasks", Container = this.explorerBarTaskPlannerContainer },
			});
			this.leftPanel.Dock = DockStyle.Left;
			this.leftPanel.Width = 200;
			this.leftPanel.Name = "leftPanel";
			this.leftPanel.Controls.Add(this.mainExplorerBar);
			var workspaceSwitches = new UltraToolbar("Workspaces") { DockedPosition = DockedPosition.Bottom };
			workspaceSwitches.NonInheritedTools.AddRange(new ToolBase[] { new StateButtonTool("ShowReferenceEditor", "Workspace"), new StateButtonTool("ShowKnowledgeOrganizer", "Workspace"), new StateButtonTool("ShowTaskPlanner", "Workspace") });
			this.workspaceTBM.OptionSets.Add(new OptionSet("Workspace") { AllowAllUp = false });
			this.workspaceTBM.Tools.AddRange(new ToolBase[]
			{
				new StateButtonTool("ShowReferenceEditor", "Workspace") { SharedPropsInternal = { Caption = "References" }, Checked = true },
				new StateButtonTool("ShowKnowledgeOrganizer", "Workspace") { SharedPropsInternal = { Caption = "Knowledge organizer" } },
				new StateButtonTool("ShowTaskPlanner", "Workspace") { SharedPropsInternal = { Caption = "Task planner" } },
			});
			this.workspaceTBM.Toolbars.Add(workspaceSwitches);
			this.workspaceTBM.DockWithinContainer = this.leftPanel;
			//
			// centerPanel: a tab page per workspace with its list
			//
			foreach (var list in new[] { this.referenceListView, this.knowledgeOrganizerGrid, this.taskPlannerGrid })
			{
				list.Dock = DockStyle.Fill;
				list.View = View.List;
				list.FullRowSelect = true;
				list.HideSelection = false;
			}
			this.knowledgeOrganizerGrid.Name = "knowledgeOrganizerGrid";
			this.taskPlannerGrid.Name = "taskPlannerGrid";
			this.mainTabControl.Dock = DockStyle.Fill;
			this.mainTabControl.Style = UltraTabControlStyle.Wizard;
			this.mainTabControl.Name = "mainTabControl";
			((ISupportInitialize)this.mainTabControl).BeginInit();
			this.mainTabControl.Tabs.AddRange(new UltraTab[]
			{
				new UltraTab { Key = "ReferenceEditor", Text = "References", TabPage = new UltraTabPageControl { Controls = { this.referenceListView } } },
				new UltraTab { Key = "KnowledgeOrganizer", Text = "Knowledge items", TabPage = new UltraTabPageControl { Controls = { this.knowledgeOrganizerGrid } } },
				new UltraTab { Key = "TaskPlanner", Text = "Tasks", TabPage = new UltraTabPageControl { Controls = { this.taskPlannerGrid } } },
			});
			((ISupportInitialize)this.mainTabControl).EndInit();
			this.centerPanel.Dock = DockStyle.Fill;
			this.centerPanel.Name = "centerPanel";
			this.centerPanel.Controls.Add(this.mainTabControl);
			//
			// rightPanel: the preview or the quick help, switched by the right pane toolbar
			//
			this._previewControl.Dock = DockStyle.Fill;
			this._previewControl.Name = "_previewControl";
			this.previewPanel.Dock = DockStyle.Fill;
			this.previewPanel.Name = "previewPanel";
			this.previewPanel.Controls.Add(this._previewControl);
			this.helpBox.Dock = DockStyle.Fill;
			this.helpBox.Visible = false;
			this.helpBox.Name = "helpBox";
			this.rightPanel.Dock = DockStyle.Right;
			this.rightPanel.Width = 250;
			this.rightPanel.Name = "rightPanel";
			this.rightPanel.Controls.Add(this.previewPanel);
			this.rightPanel.Controls.Add(this.helpBox);
			var rightPaneToolbar = new UltraToolbar("RightPane");
			rightPaneToolbar.NonInheritedTools.AddRange(new ToolBase[] { new StateButtonTool("ShowPreview", "RightPaneTab"), new StateButtonTool("ShowQuickHelp", "RightPaneTab") });
			this.RightPaneTBM.OptionSets.Add(new OptionSet("RightPaneTab") { AllowAllUp = false });
			this.RightPaneTBM.Tools.AddRange(new ToolBase[]
			{
				new StateButtonTool("ShowPreview", "RightPaneTab") { SharedPropsInternal = { Caption = "Preview" }, Checked = true },
				new StateButtonTool("ShowQuickHelp", "RightPaneTab") { SharedPropsInternal = { Caption = "Quick help" } },
			});
			this.RightPaneTBM.Toolbars.Add(rightPaneToolbar);
			this.RightPaneTBM.DrawFilter = new MainFormRightPaneToolbarDrawFilter(this);
			this.RightPaneTBM.DockWithinContainer = this.rightPanel;
			//
			// MainForm
			//
			this.ClientSize = new Size(900, 600);
			this.Controls.Add(this.centerPanel);
			this.Controls.Add(this.rightPanel);
			this.Controls.Add(this.leftPanel);
			this.Controls.Add(this.headingPanel);
			this.Controls.Add(this._MainForm_Toolbars_Dock_Area_Top);
			this.Controls.Add(this.statusBar);
			this.Icon = Properties.Resources.GarvetroProgramIcon;
			this.Name = "MainForm";
			this.StartPosition = FormStartPosition.WindowsDefaultBounds;
			((ISupportInitialize)this.MainTBM).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
