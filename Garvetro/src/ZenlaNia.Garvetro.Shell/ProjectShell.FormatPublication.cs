using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	// The reference chooser and the publication assistant of the FormatPublicationForm (see ProjectShell.Publication.cs).
	partial class ProjectShell
	{
		/// <summary>Lets the user pick references of the project; null when cancelled.</summary>
		/// <param name="context">What the chosen references are for; it names the dialog.</param>
		public List<Reference> ShowChooseReferenceDialog(Form owner, ChooseReferenceContext context)
		{
			var listBox = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, IntegralHeight = false };
			listBox.Items.AddRange(Project.References.OrderBy(reference => reference.ShortTitle, StringComparer.CurrentCultureIgnoreCase).ToArray<object>());
			listBox.Format += (sender, e) => e.Value = ((Reference)e.ListItem).ShortTitle;
			return ShowListDialog(owner, context.ToString(), listBox) ? listBox.SelectedItems.Cast<Reference>().ToList() : null;
		}

		/// <summary>The publication assistant: opens a form that formats a publication of the project (it asks for the manuscripts).</summary>
		public void ShowPublicationAssistant()
		{
			new FormatPublicationForm(this).Show(PrimaryMainForm);
		}
	}
}
