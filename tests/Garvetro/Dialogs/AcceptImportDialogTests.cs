using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
	[Collection("WinForms")]
	public class AcceptImportDialogTests
	{
		[Fact]
		public void AcceptingAnImportAddsItsCheckedReferencesToTheProjectAndRejectingAddsNone()
		{
			Garvetro.Tests.Shell.ShellTest.OnUiThread(AcceptAndReject);
		}

		static void AcceptAndReject()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001import-" + Guid.NewGuid().ToString("N") + ".xml"));
			var import = new Project { Name = "Import" };
			import.References.Add(new Reference(import, ReferenceType.Book) { Title = "Der Zauberberg" });
			import.References.Add(new Reference(import, ReferenceType.Book) { Title = "Effi Briest" });
			var project = new Project { Name = "Thesis" };
			var shell = Program.CreateShell(project);
			try
			{
				// The accept dialog, closed with its OK or Cancel button as a user would.
				void Answer(string buttonName)
				{
					var timer = new System.Windows.Forms.Timer { Interval = 100 };
					timer.Tick += (s, e) =>
					{
						var dialog = Application.OpenForms.OfType<AcceptImportDialog>().FirstOrDefault();
						if (dialog == null) return;
						timer.Stop();
						((Button)dialog.Controls.Find(buttonName, true)[0]).PerformClick();
					};
					timer.Start();
				}

				// Rejected in the accept dialog, and with the form's own reject button: nothing goes into the project.
				using (var form = new ImportForm(shell, import.References))
				{
					form.Show(shell.PrimaryMainForm);
					Application.DoEvents();
					Answer("cancelledButton");
					((Button)form.Controls.Find("acceptButton", true)[0]).PerformClick();
					((Button)form.Controls.Find("rejectButton", true)[0]).PerformClick();
				}
				Assert.Empty(project.References);

				// One of two references checked: the dialog offers "the checked ones" and only that one is added, as a copy.
				using (var form = new ImportForm(shell, import.References))
				{
					form.Show(shell.PrimaryMainForm);
					Application.DoEvents();
					((CheckedListBox)form.Controls.Find("referencesListBox", true)[0]).SetItemChecked(1, true);
					Answer("okButton");
					((Button)form.Controls.Find("acceptButton", true)[0]).PerformClick();
				}
				var added = Assert.Single(project.References);
				Assert.Equal("Effi Briest", added.Title);
				Assert.Same(project, added.Project);
				Assert.Equal(2, import.References.Count);
			}
			finally
			{
				Garvetro.Tests.Shell.ShellClose.CloseAnyway(shell);
			}
		}
	}
}
