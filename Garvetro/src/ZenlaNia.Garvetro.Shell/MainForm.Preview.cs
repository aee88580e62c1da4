using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Garvetro.Shell.Controls.Preview;

namespace ZenlaNia.Garvetro.Shell
{
	// The main window's side of its preview pane (_previewControl, in the right pane): what the pane shows for the
	// active item, and the members the pane reads from its window.
	partial class MainForm
	{
		/// <summary>The window's preview pane.</summary>
		internal PreviewControl PreviewControl => _previewControl;

		/// <summary>Whether the right pane (the preview) is hidden.</summary>
		public bool IsRightPaneCollapsed => !rightPanel.Visible;

		/// <summary>Whether the center pane (the list) is hidden.</summary>
		public bool IsCenterPaneCollapsed => !centerPanel.Visible;

		/// <summary>Whether this window is one of its project's full-screen preview windows.</summary>
		public bool IsPreviewFullScreenForm => ProjectShell != null && ProjectShell._previewFullScreenForms.Contains(this);

		/// <summary>The last search in a PDF of the window's preview (a newly opened PDF repeats it).</summary>
		public PdfSearchInfo LastPdfSearch { get; set; }

		/// <summary>Shows a small notice at the bottom right of the screen that closes itself after <paramref name="milliseconds"/>.</summary>
		public void ShowDesktopAlert(Infragistics.Win.Misc.UltraDesktopAlertShowWindowInfo windowInfo, int milliseconds)
		{
			if (windowInfo == null) return;
			var alert = new Form { FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Text = windowInfo.Caption ?? Application.ProductName, ClientSize = new System.Drawing.Size(300, 80) };
			alert.Controls.Add(new System.Windows.Forms.Label { Dock = DockStyle.Fill, Text = windowInfo.Text, Image = windowInfo.Image, ImageAlign = System.Drawing.ContentAlignment.MiddleLeft, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			var area = Screen.FromControl(this).WorkingArea;
			alert.Location = new System.Drawing.Point(area.Right - alert.Width - 10, area.Bottom - alert.Height - 10);
			var timer = new Timer { Interval = System.Math.Max(1, milliseconds) };
			timer.Tick += (sender, e) => { timer.Dispose(); alert.Close(); };
			alert.FormClosed += (sender, e) => { timer.Dispose(); alert.Dispose(); };
			alert.Show(this);
			timer.Start();
		}

		/// <summary>Shows the item in the preview: a reference's first electronic location (else its cover, else the page to add one), a knowledge item's file or text, the list of several knowledge items; else (no item) the empty preview.</summary>
		void ShowPreview(object item)
		{
			switch (item)
			{
				case List<KnowledgeItem> knowledgeItems:
					_previewControl.ShowKnowledgeOrganizerPreview(knowledgeItems);
					break;
				case Reference reference:
					var location = reference.Locations.FirstOrDefault(l => !LinkedResource.IsNullOrEmpty(l.Address));
					if (location != null) _previewControl.ShowLocationPreview(location, reference);
					else if (!LinkedResource.IsNullOrEmpty(reference.CoverPath)) _previewControl.ShowReferenceCoverPreview(reference);
					else _previewControl.ShowLocationPreview(null, reference);
					break;
				case KnowledgeItem knowledgeItem:
					if (knowledgeItem.KnowledgeItemType == KnowledgeItemType.File) _previewControl.ShowKnowledgeItemFilePreview(knowledgeItem);
					else _previewControl.ShowKnowledgeOrganizerPreview(knowledgeItem);
					break;
				case TaskItem taskItem when taskItem.Reference != null:
					ShowPreview(taskItem.Reference);
					break;
				default:
					_previewControl.ShowNoPreview();
					break;
			}
		}

		/// <summary>Starts editing the active item of the list in place (the list of this window edits by its forms).</summary>
		public void EditItem(EditMode editMode)
		{
			var list = ActiveWorkspace == MainFormWorkspace.KnowledgeOrganizer ? knowledgeOrganizerGrid : ActiveWorkspace == MainFormWorkspace.TaskPlanner ? taskPlannerGrid : referenceListView;
			if (list.SelectedItems.Count == 0) return;
			switch (list.SelectedItems[0].Tag)
			{
				case KnowledgeItem knowledgeItem:
					ProjectShell.ShowKnowledgeItemFormForExistingItem(this, knowledgeItem);
					break;
				case TaskItem taskItem:
					ProjectShell.ShowTaskItemForm(this, taskItem);
					break;
			}
		}

		/// <summary>Shows the workspace, the right pane's tab and the references' tab page (the window has one page a workspace).</summary>
		public void SetUIProperties(MainFormWorkspace workspace, RightPaneTab rightPaneTab, object filter, MainFormReferencesTabPage referencesTabPage)
		{
			ActiveWorkspace = workspace;
			ChangeActiveRightPaneTab(rightPaneTab);
		}

		/// <summary>Selects the knowledge item in the knowledge organizer's list (the reference's quotations show in the preview).</summary>
		public void SelectKnowledgeItemInListView(KnowledgeItem knowledgeItem)
		{
			foreach (ListViewItem item in knowledgeOrganizerGrid.Items)
				item.Selected = item.Tag == knowledgeItem;
		}

		/// <summary>Shows the item that a PDF annotation is linked to (a knowledge item, a task, the reference's abstract or contents).</summary>
		public Task CreateOrShowPdfLinkAsync(object source, string indication, bool showPreview)
		{
			switch (source)
			{
				case Reference reference:
					ActiveReference = reference;
					break;
				case KnowledgeItem knowledgeItem:
					if (knowledgeItem.Reference != null) ActiveReference = knowledgeItem.Reference;
					SelectKnowledgeItemInListView(knowledgeItem);
					break;
				case TaskItem taskItem:
					if (taskItem.Reference != null) ActiveReference = taskItem.Reference;
					break;
			}
			return Task.CompletedTask;
		}
	}
}
