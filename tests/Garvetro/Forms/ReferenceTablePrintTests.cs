using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	/// <summary>
	/// Tests in this collection never run in parallel with each other, so the shared static
	/// Program.Settings and the open forms of one test are not seen by another.
	/// </summary>
	[Collection("WinForms")]
	public class ReferenceTablePrintTests
	{
		[Fact]
		public void TheTablesPrintWithNoPrinterIsReportedAndItsProgressDialogCloses()
		{
			ShellTest.OnUiThread(() =>
			{
				using var temp = EngineProject.Start();
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var project = temp.Project;
				project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Effi Briest" });
				var shell = Program.CreateShell(project);
				try
				{
					var form = new ReferenceGridForm(shell);
					form.Show(shell.PrimaryMainForm);
					((DataGridView)form.Controls.Find("mainGrid", true)[0]).SelectAll();
					string said = null;
					// Message boxes are answered automatically and their text is captured, so the
					// printer failure cannot block the UI thread. Answering stops before the
					// asserts.
					var answer = ShellTest.AnswerMessageBoxes(text => said = text);

					// The table's Print... (this machine has no printer): the failure comes back from the progress dialog, which closes.
					typeof(ReferenceGridForm).GetMethod("PerformCommand", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string), typeof(Infragistics.Win.UltraWinToolbars.ToolBase), typeof(Infragistics.Win.UltraWinToolbars.ListToolItem), typeof(object) }, null).Invoke(form, new object[] { "Print", null, null, null });
					answer.Stop();

					Assert.Equal("No printers are installed.", said);
					Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), open => open is ComposerProgressDialog);
				}
				finally
				{
					// This is in finally so that a failed assert still leaves no shell open for
					// the next test in the collection.
					ShellClose.CloseAnyway(shell);
				}
			});
		}
	}
}
