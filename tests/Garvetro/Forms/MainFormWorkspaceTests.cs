using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Controls.Preview;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class MainFormWorkspaceTests
	{
		/// <summary>
		/// Reads a non-public instance field of MainForm by its name. A renamed field makes
		/// GetField return null and the call throw. A field of another type throws
		/// InvalidCastException.
		/// </summary>
		static T Field<T>(MainForm form, string name) => (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

		/// <summary>
		/// Gives the captions of the visible top-level items of the one MenuStrip in the top dock
		/// area, with mnemonic ampersands removed, so "&amp;File" becomes "File". Single throws if
		/// that area holds no MenuStrip or more than one.
		/// </summary>
		static string[] MenuBar(MainForm form) => Field<Control>(form, "_MainForm_Toolbars_Dock_Area_Top").Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Where(item => item.Available).Select(item => item.Text.Replace("&", "")).ToArray();

		[Fact]
		public void AReferenceAddedToTheProjectShowsInTheReferenceList()
		{
			// Each test loads settings from a file in its own new folder, so no test sees settings
			// that another test saved.
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					// As the picker's and the import form's imports add it.
					var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
					// Runs whatever the add posted to the message loop before the list is read.
					Application.DoEvents();
					Assert.Equal(new[] { reference }, shell.PrimaryMainForm.GetFilteredReferences());
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void ATaskAddedToAReferenceAfterTheTaskPlannerWasOpenedShowsInItsListAndCounters()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
			reference.Tasks.Add(new TaskItem(reference, "Read it"));
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					form.ActiveWorkspace = MainFormWorkspace.TaskPlanner;
					// As the preview's task tool and a macro add it.
					reference.Tasks.Add(new TaskItem(reference, "Cite it"));
					Application.DoEvents();
					// Only the first word of each item's text is compared, and the words are
					// sorted. The check therefore ignores the grid's row order and any text after
					// the task name.
					Assert.Equal(new[] { "Cite", "Read" }, Field<ListView>(form, "taskPlannerGrid").Items.Cast<ListViewItem>().Select(item => item.Text.Split(' ')[0]).OrderBy(name => name));
					Assert.Equal("Tasks (2)", Field<Control>(form, "headingLabel").Text);
					Assert.Equal("2 tasks", Field<UltraStatusBar>(form, "statusBar").Panels["NumberOfTasksAll"].Text);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void SeveralKnowledgeItemsSelectedInTheKnowledgeOrganizerAllShowInThePreview()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Apples and Pears" });
			var apples = new KnowledgeItem(reference, QuotationType.Summary) { CoreStatement = "Apples" };
			var pears = new KnowledgeItem(reference, QuotationType.Comment) { CoreStatement = "Pears" };
			reference.Quotations.Add(apples);
			reference.Quotations.Add(pears);
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					form.ActiveWorkspace = MainFormWorkspace.KnowledgeOrganizer;
					// Selects every item. DoEvents then lets the selection handling finish before
					// the preview is read.
					foreach (ListViewItem item in Field<ListView>(form, "knowledgeOrganizerGrid").Items) item.Selected = true;
					Application.DoEvents();
					// The preview lists both (not only the first selected).
					var list = ShellTest.AllControls(form.PreviewControl).OfType<ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters.KnowledgeItemPreviewSmartRepeater>().Single();
					Assert.Equal(new[] { apples, pears }, list.DataSource.OrderBy(knowledgeItem => knowledgeItem.CoreStatement));
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void TheTaskPlannerWithNoTaskSelectedShowsTheEmptyPreviewNotTheSelectedReference()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					form.ActiveReference = reference;
					Application.DoEvents();
					// A reference with no locations shows this preview in the reference editor, so
					// the switch below has a preview to replace.
					Assert.Equal(PreviewType.ReferenceHasNoLocations, form.PreviewControl.ActivePreviewType);
					form.ActiveWorkspace = MainFormWorkspace.TaskPlanner;
					// No DoEvents comes between the switch and this check, so the preview must
					// change while ActiveWorkspace is being set.
					Assert.Equal(PreviewType.NoPreview, form.PreviewControl.ActivePreviewType);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void SwitchingToTheKnowledgeOrganizerAndTheTaskPlannerAndBackShowsEachWorkspacesToolbarsCountersAndRightPane()
		{
			var folder = Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			// The task planner opens with its left pane hidden, which is checked when it opens.
			// The reference editor keeps its own layout, and its left panel is checked as visible
			// on the way back.
			Program.Settings.MainForm.TaskPlannerActiveSplitterLayout = MainFormSplitterLayout.HideLeftPane;
			var project = new Project { Name = "Thesis" };
			var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
			project.References.Add(reference);
			project.AllKnowledgeItems.Add(new KnowledgeItem(reference) { CoreStatement = "Time" });
			// One done task and one open task give the counters "1 done" and "1 not done".
			reference.Tasks.Add(new TaskItem(reference, "Read") { State = TaskState.Done });
			reference.Tasks.Add(new TaskItem(reference, "Cite"));

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					var mainTBM = Field<UltraToolbarsManager>(form, "MainTBM");
					var statusBar = Field<UltraStatusBar>(form, "statusBar");
					var heading = Field<Control>(form, "headingLabel");
					Assert.Equal(MainFormWorkspace.ReferenceEditor, form.ActiveWorkspace);

					// The workspace button in the navigation pane switches (its click reaches the form's command).
					((StateButtonTool)Field<UltraToolbarsManager>(form, "workspaceTBM").Tools["ShowKnowledgeOrganizer"]).Checked = true;
					Assert.Equal(MainFormWorkspace.KnowledgeOrganizer, form.ActiveWorkspace);
					Assert.True(mainTBM.Toolbars["KnowledgeOrganizer"].Visible);
					Assert.False(mainTBM.Toolbars["ReferenceEditor"].Visible);
					Assert.True(mainTBM.Tools["KnowledgeItemsMenu"].SharedProps.Visible);
					Assert.False(mainTBM.Tools["ReferencesMenu"].SharedProps.Visible);
					// The switch must leave the toolbars manager's events enabled. Otherwise later
					// tool clicks would raise nothing.
					Assert.True(mainTBM.EventManager.AllEventsEnabled);
					Assert.False(statusBar.Panels["NumberOfReferencesAll"].Visible);
					Assert.True(statusBar.Panels["NumberOfKnowledgeItemsAll"].Visible);
					// The counter text is not made singular for a count of one.
					Assert.Equal("1 knowledge items", statusBar.Panels["NumberOfKnowledgeItemsAll"].Text);
					Assert.Equal("Knowledge items (1)", heading.Text);
					Assert.Equal("Time", Assert.Single(Field<ListView>(form, "knowledgeOrganizerGrid").Items.Cast<ListViewItem>()).Text);
					// The workspace's own File menu stands first in the menu bar.
					Assert.Equal(new[] { "File", "Edit", "View", "Knowledge items", "Citation", "Window" }, MenuBar(form));

					// Quick help chosen in the right pane is kept for the knowledge organizer when the task planner opens (on quick help, in its layout).
					((StateButtonTool)Field<UltraToolbarsManager>(form, "RightPaneTBM").Tools["ShowQuickHelp"]).Checked = true;
					Assert.Equal(RightPaneTab.QuickHelp, form.ActiveRightPaneTab);
					form.ActiveWorkspace = MainFormWorkspace.TaskPlanner;
					Assert.Equal(RightPaneTab.QuickHelp, Program.Settings.MainForm.KnowledgeOrganizerActiveRightPaneTab);
					Assert.True(mainTBM.Toolbars["TaskPlanner"].Visible);
					Assert.False(mainTBM.Toolbars["KnowledgeOrganizer"].Visible);
					// The task planner disables the centre pane toggle.
					Assert.False(mainTBM.Tools["SwitchCenterPaneVisibility"].SharedProps.Enabled);
					Assert.False(statusBar.Panels["NumberOfKnowledgeItemsAll"].Visible);
					Assert.Equal("1 done", statusBar.Panels["NumberOfTasksDone"].Text);
					Assert.Equal("1 not done", statusBar.Panels["NumberOfTasksNotDone"].Text);
					Assert.Equal(new[] { "Cite", "Read" }, Field<ListView>(form, "taskPlannerGrid").Items.Cast<ListViewItem>().Select(item => item.Text.Split(' ')[0]).OrderBy(name => name));
					Assert.Equal(HelpContext.TaskPlanner_Intro, Field<ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox>(form, "helpBox").HelpContext);
					Assert.False(Field<Control>(form, "leftPanel").Visible);
					Assert.True(((StateButtonTool)Field<UltraToolbarsManager>(form, "workspaceTBM").Tools["ShowTaskPlanner"]).Checked);
					Assert.False(((StateButtonTool)Field<UltraToolbarsManager>(form, "workspaceTBM").Tools["ShowKnowledgeOrganizer"]).Checked);

					// Back to the references: their toolbar, menus, counters, panes and preview.
					form.ActiveWorkspace = MainFormWorkspace.ReferenceEditor;
					Assert.True(mainTBM.Toolbars["ReferenceEditor"].Visible);
					Assert.False(mainTBM.Toolbars["TaskPlanner"].Visible);
					Assert.True(mainTBM.Tools["ReferencesMenu"].SharedProps.Visible);
					Assert.True(statusBar.Panels["NumberOfReferencesAll"].Visible);
					Assert.False(statusBar.Panels["NumberOfTasksAll"].Visible);
					Assert.True(Field<Control>(form, "leftPanel").Visible);
					// The reference editor comes back to its own Preview tab, not to the quick
					// help chosen in the knowledge organizer.
					Assert.Equal(RightPaneTab.Preview, form.ActiveRightPaneTab);
					Assert.Equal("References", heading.Text);
					// Its quick help, as the other workspaces show theirs.
					Assert.Equal("References", Field<ZenlaNia.Garvetro.Shell.Controls.Help.GarvetroHelpBox>(form, "helpBox").HelpTitle);
					Assert.Equal("File", MenuBar(form)[0]);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}
	}
}
