using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class MainFormListRowTests
	{
		[Fact]
		public void AReferencesChangedTitleShowsInItsRowAndARefilledListKeepsItsSelection()
		{
			// A new folder named by a GUID gives each run settings of its own.
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					// The list is a private field, so it is read by reflection.
					var list = (ListView)typeof(MainForm).GetField("referenceListView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shell.PrimaryMainForm);
					// As the macro editor or the reference's editor changes it.
					reference.Title = "Buddenbrooks";
					Application.DoEvents();
					// Single: the change updates the existing row and adds none.
					Assert.Contains("Buddenbrooks", Assert.Single(list.Items.Cast<ListViewItem>()).Text);

					// A reference added refills the list: the selected reference stays selected.
					shell.PrimaryMainForm.ActiveReference = reference;
					project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Effi Briest" });
					Application.DoEvents();
					Assert.Equal(2, list.Items.Count);
					Assert.Same(reference, shell.PrimaryMainForm.ActiveReference);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}
	}
}
