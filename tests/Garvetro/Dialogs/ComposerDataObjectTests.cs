using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
	public class ComposerDataObjectTests
	{
		[Fact]
		public void TheReferenceTablesCopyPutsTheSelectedReferencesAsBibliographyEntriesOnTheClipboard()
		{
			Garvetro.Tests.Shell.ShellTest.OnUiThread(() =>
			{
				Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml"));
				// A project as the program opens it (the table's year column reads the engine's settings).
				using var temp = EngineProject.Start();
				var project = temp.Project;
				var mann = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", Date = "1924" };
				mann.Authors.Add(new Person(project, "Mann"));
				project.References.Add(mann);
				project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Effi Briest" });
				var shell = Program.CreateShell(project);
				try
				{
					var form = new ReferenceGridForm(shell);
					form.Show(shell.PrimaryMainForm);
					((DataGridView)form.Controls.Find("mainGrid", true)[0]).SelectAll();

					// The table's Copy command, as its toolbar and context menu give it: composed through the progress dialog.
					typeof(ReferenceGridForm).GetMethod("PerformCommand", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string), typeof(Infragistics.Win.UltraWinToolbars.ToolBase), typeof(Infragistics.Win.UltraWinToolbars.ListToolItem), typeof(object) }, null).Invoke(form, new object[] { "Copy", null, null, null });

					var data = Clipboard.GetDataObject();
					Assert.Equal("(n.d.): Effi Briest.\r\nMann (1924): Der Zauberberg.", data.GetData(DataFormats.UnicodeText)); // in the table's order
					Assert.Contains(@"\i Der Zauberberg}", (string)data.GetData(DataFormats.Rtf));
				}
				finally
				{
					Garvetro.Tests.Shell.ShellClose.CloseAnyway(shell);
				}
			});
		}
	}
}
