using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using ZenlaNia.Garvetro.Shell.Controls.Editors;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// The macro editor's window (the project window's ShowMacroEditorForm): the MacroEditor control, with tools that open and
	/// save the macro's file, run the macro and edit the assemblies it references.
	/// </summary>
	public class MacroEditorForm : ProjectShellForm
	{
		readonly IContainer components = new Container();
		readonly MacroEditor macroEditor = new MacroEditor { Dock = DockStyle.Fill, Name = "macroEditor" };
		/// <summary>
		/// Filter pairs: C# files first, then all files.
		/// </summary>
		const string Filter = "C# (*.cs)|*.cs|*.*|*.*";

		public MacroEditorForm(ProjectShell projectShell) : base(projectShell)
		{
			var toolbarsManager = new ZenlaNia.Controls.ToolbarsManager(components);
			var toolbar = new UltraToolbar("Standard");
			// Each key is registered once on the manager, which holds the caption, and once as an
			// instance on the toolbar. Keys must match the cases in PerformCommand.
			foreach (var (key, caption) in new[] { ("Open", "Open..."), ("Save", "Save as..."), ("Run", "Run"), ("References", "References...") })
			{
				toolbarsManager.Tools.Add(new ButtonTool(key) { SharedPropsInternal = { Caption = caption } });
				toolbar.NonInheritedTools.Add(new ButtonTool(key));
			}
			toolbarsManager.Toolbars.Add(toolbar);
			Controls.Add(macroEditor);
			toolbarsManager.DockWithinContainer = this;
			Text = "Macro editor";
			ClientSize = new Size(880, 600);
			macroEditor.SetInitialText("using System;\r\nusing System.Linq;\r\nusing System.Windows.Forms;\r\nusing ZenlaNia.Garvetro.Shell;\r\n\r\npublic static class Macro\r\n{\r\n\tpublic static void Main()\r\n\t{\r\n\t\tvar project = Program.ActiveProjectShell.Project;\r\n\t\tMessageBox.Show(project.References.Count(reference => reference.Locations.Count == 0) + \" references without a location\");\r\n\t}\r\n}\r\n");
		}

		public override void Localize()
		{
			macroEditor.Localize();
			base.Localize();
		}

		/// <summary>
		/// Keys not handled here fall through to the base form's commands.
		/// </summary>
		protected override void PerformCommand(string key, ToolBase tool, ListToolItem listToolItem, object tag)
		{
			switch (key)
			{
				case "Open":
					using (var dialog = new OpenFileDialog { Filter = Filter })
						if (dialog.ShowDialog(this) == DialogResult.OK) macroEditor.LoadFile(dialog.FileName);
					return;

				case "Save":
					using (var dialog = new SaveFileDialog { Filter = Filter, FileName = "Macro.cs" })
						if (dialog.ShowDialog(this) == DialogResult.OK) macroEditor.Save(dialog.FileName);
					return;

				case "Run":
					macroEditor.Compile(true);
					return;

				case "References":
					macroEditor.ShowExternalReferencesDialog();
					return;
			}
			base.PerformCommand(key, tool, listToolItem, tag);
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the toolbars manager, which is released only on an explicit dispose.
			if (disposing) components.Dispose();
			base.Dispose(disposing);
		}
	}
}
