using System;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The window of an open project: its menus and toolbars, the workspaces' tabs, the status bar.</summary>
	public sealed partial class MainForm : ProjectShellForm
	{
		public MainForm()
		{
			InitializeComponent();
			ReferenceEditorFilterSet.Filters.CollectionChanged += (sender, e) => RefreshReferences();
		}

		/// <summary>The filters of the window's reference list (e.g. the references cited in a publication).</summary>
		public ReferenceFilterSet ReferenceEditorFilterSet { get; } = new ReferenceFilterSet();

		/// <summary>Gives the window the shell of its project (after <see cref="ProjectShell.RegisterAsyncMainForm"/>, before it is shown).</summary>
		public void SetProjectShell(ProjectShell projectShell)
		{
			ProjectShell = projectShell;
			Text = $"{projectShell.Project.Name} - {Application.ProductName}";
			RefreshReferences();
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

		/// <summary>Keeps the window's state in the Shell's settings.</summary>
		public void SaveSettings()
		{
			Program.Settings?.Save();
		}

		/// <summary>Whether the command's tool is on the window's toolbars and enabled (the forms opened from the window mirror it).</summary>
		internal bool IsCommandEnabled(MainFormCommand command) => MainTBM.Tools.FirstOrDefault(tool => tool.Key == command.ToString())?.SharedProps.Enabled == true;

		void RefreshReferences()
		{
			referenceListView.BeginUpdate();
			try
			{
				referenceListView.Items.Clear();
				foreach (var reference in ReferenceEditorFilterSet.Apply(Project?.References ?? Enumerable.Empty<Reference>()))
					referenceListView.Items.Add(new ListViewItem(reference.ToString()) { Tag = reference });
			}
			finally
			{
				referenceListView.EndUpdate();
			}
			statusBar.Panels["NumberOfReferencesAll"].Text = ReferenceEditorFilterSet.HasFilter
				? $"{referenceListView.Items.Count} of {Project?.References.Count ?? 0} references"
				: $"{referenceListView.Items.Count} references";
		}

		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			switch (key)
			{
				case "FileCloseProject":
					// Closing a project (rather than quitting) goes back to the start form.
					Program.ShowStartFormAfterLastProjectShellQuit = true;
					ProjectShell?.Close();
					return;

				case "WindowList":
					ProjectShell?.ActivateWindowListForm(this, listToolItem);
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
