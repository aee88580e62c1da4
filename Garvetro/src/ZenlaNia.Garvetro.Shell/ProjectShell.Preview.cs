using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters;

namespace ZenlaNia.Garvetro.Shell
{
	// The forms the preview pane opens for the items of a PDF's annotations and for its locations.
	partial class ProjectShell
	{
		/// <summary>Opens the knowledge item's form (the one open already, else a new one): the file form for a file, else the text form.</summary>
		public Form ShowKnowledgeItemFormForExistingItem(Form owner, KnowledgeItem knowledgeItem)
		{
			if (knowledgeItem == null) return null;
			var form = _openForms.OfType<KnowledgeItemTextForm>().FirstOrDefault(f => !f.IsDisposed && f.KnowledgeItem == knowledgeItem) as Form
				?? _openForms.OfType<KnowledgeItemFileForm>().FirstOrDefault(f => !f.IsDisposed && f.KnowledgeItem == knowledgeItem)
				?? (knowledgeItem.KnowledgeItemType == KnowledgeItemType.File ? new KnowledgeItemFileForm(this, knowledgeItem) : (Form)new KnowledgeItemTextForm(this, knowledgeItem));
			if (!_openForms.Contains(form))
			{
				_openForms.Add(form);
				form.FormClosed += (sender, e) => _openForms.Remove(form);
				// The knowledge organizer shows the item as its form left it (a new thought, its text).
				form.FormClosed += (sender, e) => PrimaryMainForm?.RefreshKnowledgeItems();
			}
			if (form.Visible) Program.ActivateForm(form);
			else form.Show(owner);
			return form;
		}

		/// <summary>Opens the form of the knowledge item of a list row (the row's place and the field clicked are where editing starts).</summary>
		public Form ShowKnowledgeItemFormForExistingItem(IKnowledgeItemTextInplaceEditorParent parent) => ShowKnowledgeItemFormForExistingItem(parent.ProjectShellForm, parent.Item);

		/// <summary>Shows the reference (whose abstract an annotation marks) in the primary window's reference editor.</summary>
		public void ShowAbstractForm(Reference reference) => ShowInReferenceEditor(reference);

		/// <summary>Shows the reference (whose table of contents an annotation marks) in the primary window's reference editor.</summary>
		public void ShowTableOfContentsForm(Reference reference) => ShowInReferenceEditor(reference);

		/// <summary>Shows the task in the primary window's task planner.</summary>
		public void ShowTaskItemForm(Form owner, TaskItem taskItem)
		{
			if (PrimaryMainForm == null || taskItem == null) return;
			PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.TaskPlanner;
			Program.ActivateForm(PrimaryMainForm);
		}

		/// <summary>Shows the location's reference in the primary window, with the location in its preview.</summary>
		public void ShowLocationForm(Form owner, Location location)
		{
			if (location?.Reference == null) return;
			ShowInReferenceEditor(location.Reference);
			PrimaryMainForm?.PreviewControl?.ShowLocationPreview(location);
		}

		/// <summary>Saves a copy of the location's PDF (with the annotations written into it when the preview exports them) where the user chooses.</summary>
		public void ShowPdfExportDialog(Form owner, Location location, Uri uri)
		{
			var path = (uri ?? location?.Address?.Resolve())?.GetLocalPathSafe();
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
			using (var dialog = new SaveFileDialog { FileName = Path.GetFileName(path), Filter = "PDF (*.pdf)|*.pdf" })
			{
				if (dialog.ShowDialog(owner) != DialogResult.OK) return;
				File.Copy(path, dialog.FileName, true);
			}
		}

		internal void ShowInReferenceEditor(Reference reference)
		{
			if (PrimaryMainForm == null || reference == null) return;
			PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.ReferenceEditor;
			PrimaryMainForm.ActiveReference = reference;
			Program.ActivateForm(PrimaryMainForm);
		}
	}
}
