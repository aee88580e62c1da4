using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Collections;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The window of an open project: its menus and toolbars, the workspaces' tabs, the status bar.</summary>
	public sealed partial class MainForm : ProjectShellForm
	{
		public MainForm()
		{
			InitializeComponent();
			ReferenceEditorFilterSet.Filters.CollectionChanged += (sender, e) => RefreshReferences();
			referenceListView.SelectedIndexChanged += (sender, e) => RefreshPreview(prepare: false, bypassDelay: false);
			knowledgeOrganizerGrid.SelectedIndexChanged += (sender, e) => RefreshPreview(prepare: false, bypassDelay: false);
			taskPlannerGrid.SelectedIndexChanged += (sender, e) => RefreshPreview(prepare: false, bypassDelay: false);
			knowledgeOrganizerGrid.DoubleClick += (sender, e) => PerformCommand("EditItem");
			statusBar.ButtonClick += (sender, e) => { if (e.Panel.Key == "ClearFilter") ReferenceEditorFilterSet.Filters.Clear(); };
		}

		/// <summary>The filters of the window's reference list (e.g. the references cited in a publication).</summary>
		public ReferenceFilterSet ReferenceEditorFilterSet { get; } = new ReferenceFilterSet();

		/// <summary>Gives the window the shell of its project (after <see cref="ProjectShell.RegisterAsyncMainForm"/>, before it is shown).</summary>
		public void SetProjectShell(ProjectShell projectShell)
		{
			ProjectShell = projectShell;
			Text = $"{projectShell.Project.Name} - {Application.ProductName}";
			RefreshReferences();
			// The window opens on the references (no switch to them shows their help).
			helpBox.ShowHelp(HelpContext.Overview);
			// References added to the project (an import, the picker) or removed from it show in the list.
			var references = projectShell.Project.References;
			CollectionChangedEventHandler<Reference> referencesChanged = (sender, e) => { if (IsDisposed) return; if (InvokeRequired) BeginInvoke((MethodInvoker)RefreshReferences); else RefreshReferences(); };
			references.CollectionChanged += referencesChanged;
			FormClosed += (sender, e) => references.CollectionChanged -= referencesChanged;
			// Knowledge items added to the project (a macro, a quotation from the preview) or removed from it show in the organizer once it was filled.
			var knowledgeItems = projectShell.Project.AllKnowledgeItems;
			CollectionChangedEventHandler<KnowledgeItem> knowledgeItemsChanged = (sender, e) => { if (InvokeRequired) BeginInvoke((MethodInvoker)RefreshKnowledgeItems); else RefreshKnowledgeItems(); };
			knowledgeItems.CollectionChanged += knowledgeItemsChanged;
			FormClosed += (sender, e) => knowledgeItems.CollectionChanged -= knowledgeItemsChanged;
			// Tasks added to the project (the preview's task tool, a macro) or removed from it show in the planner once it was filled, and in its counters.
			var tasks = projectShell.Project.AllTaskItems;
			CollectionChangedEventHandler<TaskItem> tasksChanged = (sender, e) => { if (InvokeRequired) BeginInvoke((MethodInvoker)RefreshTaskItems); else RefreshTaskItems(); };
			tasks.CollectionChanged += tasksChanged;
			FormClosed += (sender, e) => tasks.CollectionChanged -= tasksChanged;
			// A reference or knowledge item changed (its editor, a macro) shows its new name in its row.
			PropertyChangedEventHandler<Reference> referenceChanged = (sender, e) => RefreshRow(referenceListView, sender);
			references.ItemPropertyChanged += referenceChanged;
			FormClosed += (sender, e) => references.ItemPropertyChanged -= referenceChanged;
			PropertyChangedEventHandler<KnowledgeItem> knowledgeItemChanged = (sender, e) => RefreshRow(knowledgeOrganizerGrid, sender);
			knowledgeItems.ItemPropertyChanged += knowledgeItemChanged;
			FormClosed += (sender, e) => knowledgeItems.ItemPropertyChanged -= knowledgeItemChanged;
			referenceEditorCategoriesEditor.ShowCategories(projectShell.Project.Categories);
			_referenceEditorFilterTabsInitialized = true;
		}

		/// <summary>Shows the entity's name as it is now in its row of the list (on the window's thread).</summary>
		void RefreshRow(ListView list, GarvetroEntity entity)
		{
			if (IsDisposed) return;
			if (InvokeRequired) BeginInvoke((MethodInvoker)(() => RefreshRow(list, entity)));
			else
			{
				// The update lays the list out again (Mono's list view keeps the old text's width otherwise).
				list.BeginUpdate();
				foreach (ListViewItem item in list.Items) if (item.Tag == entity) item.Text = entity.FullName;
				list.EndUpdate();
			}
		}

		/// <summary>The reference selected in the window's reference list; setting it selects and shows the reference.</summary>
		public Reference ActiveReference
		{
			get => referenceListView.SelectedItems.Count == 0 ? null : referenceListView.SelectedItems[0].Tag as Reference;
			set
			{
				foreach (ListViewItem item in referenceListView.Items)
				{
					item.Selected = item.Tag == value;
					if (item.Selected) item.EnsureVisible();
				}
			}
		}

		/// <summary>Whether the window's reference list is filtered.</summary>
		public bool HasFilter => ReferenceEditorFilterSet.HasFilter;

		/// <summary>Whether every reference of the list is selected.</summary>
		public bool IsAllSelected => referenceListView.Items.Count != 0 && referenceListView.SelectedItems.Count == referenceListView.Items.Count;

		/// <summary>The references the list shows, in its order.</summary>
		public System.Collections.Generic.IList<Reference> GetFilteredReferences() => referenceListView.Items.Cast<ListViewItem>().Select(item => (Reference)item.Tag).ToList();

		/// <summary>The references selected in the list, in its order.</summary>
		public System.Collections.Generic.IList<Reference> GetSelectedReferences() => referenceListView.SelectedItems.Cast<ListViewItem>().Select(item => (Reference)item.Tag).ToList();

		#region Workspaces

		MainFormWorkspace _activeWorkspace;
		bool _changingWorkspace;
		bool _referenceEditorFilterTabsInitialized;
		bool _knowledgeOrganizerInitialized;
		bool _taskPlannerInitialized;
		RightPaneTab _activeRightPaneTab = RightPaneTab.Preview;

		/// <summary>The workspace the window shows: the references, the knowledge organizer or the task planner.</summary>
		public MainFormWorkspace ActiveWorkspace
		{
			get => _activeWorkspace;
			set
			{
				// Checking a workspace button during a switch clicks it: that click finds the switch under way.
				if (value == _activeWorkspace || _changingWorkspace) return;
				_changingWorkspace = true;
				try
				{
					if (value == MainFormWorkspace.KnowledgeOrganizer) ChangeToKnowledgeOrganizer();
					else if (value == MainFormWorkspace.TaskPlanner) ChangeToTaskPlanner();
					else ChangeToReferenceEditor();
					_activeWorkspace = value;
				}
				finally
				{
					_changingWorkspace = false;
				}
			}
		}

		/// <summary>What the knowledge organizer's navigation filters by.</summary>
		public KnowledgeOrganizerFilterTab ActiveKnowledgeOrganizerFilterTab { get; set; }

		/// <summary>What the right pane shows: the preview of the active item or the quick help.</summary>
		public RightPaneTab ActiveRightPaneTab
		{
			get => _activeRightPaneTab;
			set
			{
				_activeRightPaneTab = value;
				previewPanel.Visible = value == RightPaneTab.Preview;
				helpBox.Visible = value == RightPaneTab.QuickHelp;
			}
		}

		/// <summary>The width under which the center pane collapses.</summary>
		int CenterPaneMinExpandedWidth { get; set; }

		void ChangeActiveRightPaneTab(RightPaneTab rightPaneTab)
		{
			ActiveRightPaneTab = rightPaneTab;
			RefreshRightPanePreviewTools();
		}

		/// <summary>Checks the right pane button of the tab shown (without clicking it again).</summary>
		void RefreshRightPanePreviewTools()
		{
			bool eventsIsEnabled = RightPaneTBM.EventManager.AllEventsEnabled;
			try
			{
				RightPaneTBM.EventManager.AllEventsEnabled = false;
				((StateButtonTool)RightPaneTBM.Tools["ShowPreview"]).Checked = ActiveRightPaneTab == RightPaneTab.Preview;
				((StateButtonTool)RightPaneTBM.Tools["ShowQuickHelp"]).Checked = ActiveRightPaneTab == RightPaneTab.QuickHelp;
			}
			finally
			{
				RightPaneTBM.EventManager.AllEventsEnabled = eventsIsEnabled;
			}
		}

		/// <summary>Shows the active item of the workspace in the preview, or the list of several selected knowledge items (at once: the plain preview has no delay to bypass).</summary>
		void RefreshPreview(bool prepare, bool bypassDelay)
		{
			// The tab of the workspace is selected before its switch refreshes the preview.
			var key = mainTabControl.SelectedTab?.Key;
			var list = key == MainFormWorkspace.KnowledgeOrganizer.ToString() ? knowledgeOrganizerGrid : key == MainFormWorkspace.TaskPlanner.ToString() ? taskPlannerGrid : referenceListView;
			ShowPreview(list == knowledgeOrganizerGrid && list.SelectedItems.Count > 1 ? list.SelectedItems.Cast<ListViewItem>().Select(item => (KnowledgeItem)item.Tag).ToList() : list.SelectedItems.Count == 0 ? null : list.SelectedItems[0].Tag);
		}

		/// <summary>
		/// Starts or stops following a full-screen preview window of the project: while one shows an item, this window's preview
		/// gives way to it; when it hides or closes, this window's preview shows its active item again.
		/// </summary>
		public void ObservePreviewFullScreenMainForms(MainForm previewMainForm, bool start)
		{
			previewMainForm.VisibleChanged -= PreviewFullScreenMainForm_VisibleChangedOrClosed;
			previewMainForm.FormClosed -= PreviewFullScreenMainForm_VisibleChangedOrClosed;
			if (!start) return;
			previewMainForm.VisibleChanged += PreviewFullScreenMainForm_VisibleChangedOrClosed;
			previewMainForm.FormClosed += PreviewFullScreenMainForm_VisibleChangedOrClosed;
		}

		void PreviewFullScreenMainForm_VisibleChangedOrClosed(object sender, EventArgs e)
		{
			// A closing window is still visible while its FormClosed is raised.
			if (!IsDisposed && (e is FormClosedEventArgs || !((Form)sender).Visible)) RefreshPreview(prepare: false, bypassDelay: true);
		}

		void ChangeLeftPaneMinExpandedWidth(int width)
		{
			leftPanel.MinimumSize = new Size(width, 0);
		}

		/// <summary>Shows the panes the layout names (the right pane alone fills the window).</summary>
		internal void ChangeSplitterLayout(MainFormSplitterLayout layout)
		{
			rightPanel.Dock = layout == MainFormSplitterLayout.ShowRightPaneOnly ? DockStyle.Fill : DockStyle.Right;
			leftPanel.Visible = layout == MainFormSplitterLayout.ShowAllPanes || layout == MainFormSplitterLayout.HideCenterPane || layout == MainFormSplitterLayout.HideRightPane || layout == MainFormSplitterLayout.ShowLeftPaneOnly;
			centerPanel.Visible = layout == MainFormSplitterLayout.ShowAllPanes || layout == MainFormSplitterLayout.HideLeftPane || layout == MainFormSplitterLayout.HideRightPane || layout == MainFormSplitterLayout.ShowCenterPaneOnly;
			rightPanel.Visible = layout == MainFormSplitterLayout.ShowAllPanes || layout == MainFormSplitterLayout.HideLeftPane || layout == MainFormSplitterLayout.HideCenterPane || layout == MainFormSplitterLayout.ShowRightPaneOnly;
		}

		static string ListName(MainFormWorkspace workspace) => workspace == MainFormWorkspace.KnowledgeOrganizer ? "knowledge item list" : workspace == MainFormWorkspace.TaskPlanner ? "task list" : "reference list";

		/// <summary>Names the tools that act on the workspace's own list.</summary>
		void LocalizeWorkspaceSpecificTools(MainFormWorkspace workspace, KnowledgeOrganizerFilterTab filterTab)
		{
			MainTBM.Tools["SwitchCenterPaneVisibility"].SharedProps.Caption = "Show or hide the " + ListName(workspace);
		}

		/// <summary>Names the panes after what they show; the knowledge organizer's navigation after its filter tab.</summary>
		void LocalizeSplitterPanes(MainFormWorkspace workspace, KnowledgeOrganizerFilterTab filterTab)
		{
			leftPanel.AccessibleName = workspace == MainFormWorkspace.KnowledgeOrganizer ? filterTab.ToString() : workspace == MainFormWorkspace.TaskPlanner ? "Task filters" : "Categories";
			centerPanel.AccessibleName = ListName(workspace);
		}

		void RefreshKnowledgeOrganizerHeadingLabelText()
		{
			headingLabel.Text = $"Knowledge items ({knowledgeOrganizerGrid.Items.Count})";
		}

		void RefreshTaskPlannerHeadingLabelText()
		{
			headingLabel.Text = $"Tasks ({taskPlannerGrid.Items.Count})";
		}

		/// <summary>Fills the knowledge organizer on its first use: the project's categories and knowledge items.</summary>
		void InitializeKnowledgeOrganizer()
		{
			if (Project != null) knowledgeOrganizerCategoriesEditor.ShowCategories(Project.Categories);
			FillList(knowledgeOrganizerGrid, Project?.AllKnowledgeItems ?? Enumerable.Empty<KnowledgeItem>());
			statusBar.Panels["NumberOfKnowledgeItemsAll"].Text = $"{knowledgeOrganizerGrid.Items.Count} knowledge items";
			_knowledgeOrganizerInitialized = true;
		}

		/// <summary>Fills the knowledge organizer again once it is in use: a knowledge item added or changed in its form shows.</summary>
		internal void RefreshKnowledgeItems()
		{
			if (!_knowledgeOrganizerInitialized || IsDisposed) return;
			InitializeKnowledgeOrganizer();
			if (ActiveWorkspace == MainFormWorkspace.KnowledgeOrganizer) RefreshKnowledgeOrganizerHeadingLabelText();
		}

		/// <summary>Fills the task planner again once it is in use: a task added to the project or removed from it shows.</summary>
		void RefreshTaskItems()
		{
			if (!_taskPlannerInitialized || IsDisposed) return;
			InitializeTaskPlanner();
			if (ActiveWorkspace == MainFormWorkspace.TaskPlanner) RefreshTaskPlannerHeadingLabelText();
		}

		/// <summary>Fills the task planner on its first use: the project's tasks, counted by whether they are done.</summary>
		void InitializeTaskPlanner()
		{
			var tasks = (Project?.Tasks ?? Enumerable.Empty<TaskItem>()).ToList();
			FillList(taskPlannerGrid, tasks);
			statusBar.Panels["NumberOfTasksAll"].Text = $"{tasks.Count} tasks";
			statusBar.Panels["NumberOfTasksDone"].Text = $"{tasks.Count(task => task.State == TaskState.Done)} done";
			statusBar.Panels["NumberOfTasksNotDone"].Text = $"{tasks.Count(task => task.State != TaskState.Done)} not done";
			_taskPlannerInitialized = true;
		}

		void FillList(ListView list, IEnumerable<object> items)
		{
			// As RefreshReferences: the selected items stay selected, or the preview shows that none is.
			var selected = list.SelectedItems.Cast<ListViewItem>().Select(item => item.Tag).ToList();
			list.BeginUpdate();
			try
			{
				list.Items.Clear();
				foreach (var item in items) list.Items.Add(new ListViewItem(((GarvetroEntity)item).FullName) { Tag = item }).Selected = selected.Contains(item);
			}
			finally
			{
				list.EndUpdate();
			}
			if (list.SelectedItems.Count == 0 && selected.Count != 0) RefreshPreview(prepare: false, bypassDelay: false);
		}

		/// <summary>Back to the references: the counterpart of <see cref="ChangeToKnowledgeOrganizer"/> and <see cref="ChangeToTaskPlanner"/>.</summary>
		void ChangeToReferenceEditor()
		{
			if (ActiveWorkspace == MainFormWorkspace.KnowledgeOrganizer)
			{
				knowledgeOrganizerCategoriesEditor.SaveSettings();
				Program.Settings.MainForm.KnowledgeOrganizerActiveRightPaneTab = ActiveRightPaneTab;
			}
			ChangeLeftPaneMinExpandedWidth(200.ScaleX());
			CenterPaneMinExpandedWidth = 300.ScaleX();
			centerPanel.CollapseThreshold = CenterPaneMinExpandedWidth;
			mainExplorerBar.SelectedGroup = mainExplorerBar.Groups[MainFormWorkspace.ReferenceEditor.ToString()];
			mainTabControl.SelectedTab = mainTabControl.Tabs[MainFormWorkspace.ReferenceEditor.ToString()];
			StateButtonTool button = (StateButtonTool)workspaceTBM.Tools["ShowReferenceEditor"];
			if (!button.Checked) button.Checked = true;
			headingLabel.Text = "References";
			if (ActiveRightPaneTab != Program.Settings.MainForm.ReferencesActiveRightPaneTab) ChangeActiveRightPaneTab(Program.Settings.MainForm.ReferencesActiveRightPaneTab);
			helpBox.ShowHelp(HelpContext.Overview);
			ChangeSplitterLayout(MainFormSplitterLayout.ShowAllPanes);
			ReferenceEditorNavigationTBM.DockWithinContainer = outsourcedReferenceNavigationPanel;

			bool toolbarIsUpdating = MainTBM.IsUpdating;
			bool eventsIsEnabled = MainTBM.EventManager.AllEventsEnabled;
			try
			{
				if (!toolbarIsUpdating) MainTBM.BeginUpdate();
				MainTBM.EventManager.AllEventsEnabled = false;
				MainTBM.Toolbars["KnowledgeOrganizer"].Visible = false;
				MainTBM.Toolbars["TaskPlanner"].Visible = false;
				MainTBM.Toolbars["ReferenceEditor"].Visible = true;
				MainTBM.Toolbars["ReferenceEditor"].DockedRow = 1;
				foreach (var menu in new[] { "FileMenu", "EditMenu", "ViewMenu" })
				{
					MainTBM.Tools[menu].SharedProps.Visible = true;
					MainTBM.Tools[menu + "KnowledgeOrganizer"].SharedProps.Visible = false;
					MainTBM.Tools[menu + "TaskPlanner"].SharedProps.Visible = false;
				}
				((StateButtonTool)MainTBM.Tools["ShowReferenceEditor"]).Checked = true;
				MainTBM.Tools["ReferencesMenu"].SharedProps.Visible = true;
				MainTBM.Tools["KnowledgeItemsMenu"].SharedProps.Visible = false;
				MainTBM.Tools["TasksMenu"].SharedProps.Visible = false;
				MainTBM.Tools["CitationMenu"].SharedProps.Visible = true;
				MainTBM.Tools["SwitchCenterPaneVisibility"].SharedProps.Enabled = true;
				LocalizeWorkspaceSpecificTools(MainFormWorkspace.ReferenceEditor, ActiveKnowledgeOrganizerFilterTab);
			}
			finally
			{
				MainTBM.EventManager.AllEventsEnabled = eventsIsEnabled;
				if (!toolbarIsUpdating) MainTBM.EndUpdate();
			}
			LocalizeSplitterPanes(MainFormWorkspace.ReferenceEditor, ActiveKnowledgeOrganizerFilterTab);

			// The counters of the references (the clear-filter panel while they are filtered); those of the others hidden.
			try
			{
				statusBar.BeginUpdate();
				foreach (var panel in statusBar.Panels)
					panel.Visible = !panel.Key.StartsWith("NumberOfKnowledgeItems") && !panel.Key.StartsWith("NumberOfTasks") && (panel.Key != "ClearFilter" || HasFilter);
			}
			finally
			{
				statusBar.EndUpdate();
			}
			RefreshPreview(prepare: false, bypassDelay: true);
			if (!leftPanel.ContainsFocus && !referenceListView.ContainsFocus && !helpBox.ContainsFocus) referenceListView.Select();
		}

		/// <summary>The center pane: its content is hidden while it is narrower than <see cref="CollapseThreshold"/>.</summary>
		sealed class CollapsiblePanel : Panel
		{
			int _collapseThreshold;

			public int CollapseThreshold
			{
				get => _collapseThreshold;
				set { _collapseThreshold = value; OnResize(EventArgs.Empty); }
			}

			public bool IsCollapsed => Width < _collapseThreshold;

			protected override void OnResize(EventArgs eventargs)
			{
				base.OnResize(eventargs);
				foreach (Control control in Controls) control.Visible = !IsCollapsed;
			}
		}

		/// <summary>The category tree of a workspace's navigation; which categories are expanded is kept in the Shell's settings.</summary>
		sealed class CategoriesEditor : TreeView
		{
			readonly Func<MainFormSettings, List<Guid>> _expandedCategories;

			public CategoriesEditor(Func<MainFormSettings, List<Guid>> expandedCategories)
			{
				_expandedCategories = expandedCategories;
				Dock = DockStyle.Fill;
				HideSelection = false;
			}

			IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(AllNodes(node.Nodes)));

			public void ShowCategories(CategoryHierarchyCollection categories)
			{
				BeginUpdate();
				try
				{
					Nodes.Clear();
					Add(Nodes, categories);
					var expanded = _expandedCategories(Program.Settings.MainForm);
					foreach (var node in AllNodes(Nodes).Where(node => expanded.Contains(((Category)node.Tag).Id)).ToList()) node.Expand();
				}
				finally
				{
					EndUpdate();
				}
			}

			static void Add(TreeNodeCollection nodes, CategoryHierarchyCollection categories)
			{
				foreach (var category in categories)
				{
					var node = nodes.Add(category.FullName);
					node.Tag = category;
					Add(node.Nodes, category.Categories);
				}
			}

			public void SaveSettings()
			{
				var expanded = _expandedCategories(Program.Settings.MainForm);
				expanded.Clear();
				expanded.AddRange(AllNodes(Nodes).Where(node => node.IsExpanded).Select(node => ((Category)node.Tag).Id));
			}
		}

		#endregion

		/// <summary>Keeps the window's state in the Shell's settings.</summary>
		public void SaveSettings()
		{
			Program.Settings?.Save();
		}

		/// <summary>Whether the command's tool is on the window's toolbars and enabled (the forms opened from the window mirror it).</summary>
		internal bool IsCommandEnabled(MainFormCommand command) => MainTBM.Tools.FirstOrDefault(tool => tool.Key == command.ToString())?.SharedProps.Enabled == true;

		void RefreshReferences()
		{
			// The selected references stay selected; where none stays, the preview shows that (Clear raises no selection change).
			var selected = GetSelectedReferences();
			referenceListView.BeginUpdate();
			try
			{
				referenceListView.Items.Clear();
				foreach (var reference in ReferenceEditorFilterSet.Apply(Project?.References ?? Enumerable.Empty<Reference>()))
					referenceListView.Items.Add(new ListViewItem(reference.ToString()) { Tag = reference }).Selected = selected.Contains(reference);
			}
			finally
			{
				referenceListView.EndUpdate();
			}
			if (referenceListView.SelectedItems.Count == 0 && selected.Count != 0) RefreshPreview(prepare: false, bypassDelay: false);
			statusBar.Panels["NumberOfReferencesAll"].Text = ReferenceEditorFilterSet.HasFilter
				? $"{referenceListView.Items.Count} of {Project?.References.Count ?? 0} references"
				: $"{referenceListView.Items.Count} references";
			statusBar.Panels["ClearFilter"].Visible = ReferenceEditorFilterSet.HasFilter && ActiveWorkspace == MainFormWorkspace.ReferenceEditor;
		}

		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			switch (key)
			{
				case "FileCloseProject":
					// Closing a project (rather than quitting) goes back to the start form: for this close only (it may be
					// cancelled, or other project windows stay open).
					Program.ShowStartFormAfterLastProjectShellQuit = true;
					ProjectShell?.Close();
					Program.ShowStartFormAfterLastProjectShellQuit = false;
					return;

				case "WindowList":
					ProjectShell?.ActivateWindowListForm(this, listToolItem);
					return;

				case "ShowReferenceEditor":
					ActiveWorkspace = MainFormWorkspace.ReferenceEditor;
					return;

				case "ShowKnowledgeOrganizer":
					ActiveWorkspace = MainFormWorkspace.KnowledgeOrganizer;
					return;

				case "ShowTaskPlanner":
					ActiveWorkspace = MainFormWorkspace.TaskPlanner;
					return;

				case "PreviousReference":
				case "NextReference":
					// The reference before or after the selected one; the ends of the list stay.
					var references = GetFilteredReferences();
					var index = references.IndexOf(ActiveReference) + (key == "NextReference" ? 1 : -1);
					if (index >= 0 && index < references.Count) ActiveReference = references[index];
					return;

				case "ShowPreview":
					ChangeActiveRightPaneTab(RightPaneTab.Preview);
					return;

				case "ShowQuickHelp":
					ChangeActiveRightPaneTab(RightPaneTab.QuickHelp);
					return;

				case "SwitchCenterPaneVisibility":
					ChangeSplitterLayout(centerPanel.Visible ? MainFormSplitterLayout.HideCenterPane : MainFormSplitterLayout.ShowAllPanes);
					return;

				case "Search":
					// The project's search; the form belongs to the project's window.
					new SearchForm(ProjectShell).Show(this);
					return;

				case "EditCurrentCitationStyle":
					// The project's citation style in the style editor; one editor at a time (an open one closes first, asking to save).
					Program.CitationStyleEditor?.Close();
					if (Program.CitationStyleEditor == null && Project != null) new StyleEditor.CitationStyleEditor(Project.ProjectUserSettings.CitationStyle).Show(this);
					return;

				case "ShowPublicationAssistant":
					ProjectShell?.ShowPublicationAssistant();
					return;

				case "ShowTeXPublicationForm":
					new TeXPublicationForm(ProjectShell).Show(this);
					return;

				case "ShowReferenceTable":
					new ReferenceGridForm(ProjectShell).Show(this);
					return;

				case "ExportReferences":
					using (var dialog = new ExportWizardDialog(this)) dialog.ShowDialog(this);
					return;

				case "ShowMacroEditorForm":
					new MacroEditorForm(ProjectShell).Show(this);
					return;

				case "NewThoughtText":
					// A thought: a text knowledge item of the project that belongs to no reference.
					var thought = new KnowledgeItem(Project);
					Project.AllKnowledgeItems.Add(thought);
					ProjectShell.ShowKnowledgeItemFormForExistingItem(this, thought);
					return;

				case "EditItem":
					if (knowledgeOrganizerGrid.SelectedItems.Count != 0) ProjectShell.ShowKnowledgeItemFormForExistingItem(this, knowledgeOrganizerGrid.SelectedItems[0].Tag as KnowledgeItem);
					return;

				case "FileExit":
					Program.ShowStartFormAfterLastProjectShellQuit = false;
					foreach (var shell in Program.ProjectShells.ToArray()) shell.Close();
					return;
			}
			base.PerformCommand(key, tool, listToolItem, tag);
		}
	}
}
