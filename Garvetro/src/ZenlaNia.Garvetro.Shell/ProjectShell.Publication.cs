using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Garvetro.Citations;

namespace ZenlaNia.Garvetro.Shell
{
	// The screens that the publication forms (FormatPublicationForm, TeXPublicationForm) open through their project's shell.
	// The tree holds no reference chooser, citation-style list, licence dialog or publication assistant of its own: each is
	// here (and in ProjectShell.FormatPublication.cs) in its plainest working form.
	partial class ProjectShell
	{
		/// <summary>
		/// Lets the user pick the citation style to format the project's publications with; gives the chosen style, or
		/// null when cancelled. With <paramref name="edit"/> the chosen style opens in the citation style editor instead (one
		/// editor at a time: an open one is closed first, asking to save its changes).
		/// </summary>
		public CitationStyle ShowCitationStyleListDialog(Form owner, bool edit)
		{
			var manager = Project.Engine.CitationStyleManager;
			var listBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
			listBox.Items.AddRange(manager.KnownCitationStyles.OrderBy(style => style.Name, StringComparer.CurrentCultureIgnoreCase).ToArray<object>());
			listBox.SelectedItem = listBox.Items.Cast<KnownCitationStyle>().FirstOrDefault(style => style.Id == Project.ProjectUserSettings.CitationStyle?.Id);
			if (!ShowListDialog(owner, ZenlaNia.Resources.Tools.ResourceManager.GetString(edit ? "EditCitationStyles" : "ChangeCitationStyle", ZenlaNia.Resources.Tools.Culture), listBox) || listBox.SelectedItem == null) return null;
			if (edit)
			{
				Program.CitationStyleEditor?.Close();
				if (Program.CitationStyleEditor != null) return null;
				var citationStyle = manager.Get(((KnownCitationStyle)listBox.SelectedItem).Id);
				new StyleEditor.CitationStyleEditor(citationStyle).Show(owner);
				return citationStyle;
			}
			Project.ProjectUserSettings.ChangeCitationStyle((KnownCitationStyle)listBox.SelectedItem);
			return Project.ProjectUserSettings.CitationStyle;
		}

		/// <summary>Shows the program and version that the licence is for.</summary>
		public void ShowLicenseDialog(Form owner)
		{
			using (var messageBox = new GarvetroMessageBox(owner))
			{
				messageBox.Icon = MessageBoxIcon.Information;
				messageBox.HideCancelButton();
				messageBox.Description = Application.ProductName + " " + Application.ProductVersion;
				messageBox.ShowDialog(owner);
			}
		}

		internal static bool ShowListDialog(Form owner, string title, Control list)
		{
			using (var dialog = new Form { Text = title, Width = 420, Height = 480, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
			{
				var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
				var cancel = new System.Windows.Forms.Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				var ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = DialogResult.OK };
				buttons.Controls.AddRange(new Control[] { cancel, ok });
				dialog.Controls.Add(list);
				dialog.Controls.Add(buttons);
				dialog.AcceptButton = ok;
				dialog.CancelButton = cancel;
				if (list is ListBox listBox) listBox.DoubleClick += (sender, e) => { if (listBox.SelectedItem != null) dialog.DialogResult = DialogResult.OK; };
				return dialog.ShowDialog(owner) == DialogResult.OK;
			}
		}
	}
}
