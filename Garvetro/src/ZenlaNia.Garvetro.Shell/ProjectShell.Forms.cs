using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace ZenlaNia.Garvetro.Shell
{
	partial class ProjectShell
	{
		/// <summary>Brings the project's window that was picked in a form's Window list to the front.</summary>
		public void ActivateWindowListForm(Form owner, ListToolItem listToolItem)
		{
			if (listToolItem?.Tag is Form form && !form.IsDisposed) Program.ActivateForm(form);
		}

		/// <summary>Shows the program's name, version and copyright.</summary>
		public void ShowAboutDialog(Form owner)
		{
			var assembly = Assembly.GetExecutingAssembly();
			var copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
			using (var messageBox = new GarvetroMessageBox(owner))
			{
				messageBox.Icon = MessageBoxIcon.Information;
				messageBox.HideCancelButton();
				messageBox.Description = string.Join(System.Environment.NewLine, new[] { Application.ProductName + " " + Application.ProductVersion, copyright }.Where(line => !string.IsNullOrEmpty(line)));
				messageBox.ShowDialog(owner);
			}
		}

		/// <summary>Fills the Window lists of the project's forms with the project's open windows (the active one checked).</summary>
		void RefreshWindowLists()
		{
			var forms = _mainForms.Cast<Form>().Concat(_openForms).Where(form => !form.IsDisposed).ToList();
			foreach (var form in forms)
				foreach (var manager in DockAreas(form).Select(area => area.ToolbarsManager).Where(manager => manager != null).Distinct())
					foreach (var windowList in manager.Tools.OfType<ListTool>().Where(tool => tool.Key == "WindowList"))
					{
						windowList.ListToolItems.Clear();
						foreach (var window in forms)
							windowList.ListToolItems.Add(windowList.ListToolItems.Count.ToString(), window.Text).Tag = window;
						windowList.SelectedItemIndex = forms.IndexOf(form);
					}
		}

		/// <summary>The toolbar dock areas in a control, at any depth (the reference table's sit in its redrawPanel).</summary>
		static IEnumerable<UltraToolbarsDockArea> DockAreas(Control control) => control.Controls.OfType<UltraToolbarsDockArea>().Concat(control.Controls.Cast<Control>().SelectMany(DockAreas));
	}
}
