using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	/// <summary>
	/// xUnit runs the classes of one collection one after another, never in parallel. The tests
	/// share the static Program.Settings, so they must not overlap.
	/// </summary>
	[Collection("WinForms")]
	public class MainFormNavigationTests
	{
		[Fact]
		public void PreviousAndNextMoveTheSelectionAndTheStatusBarClearsTheFilter()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001nav-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Thesis" };
			var mann = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
			var fontane = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Effi Briest" });
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var mainForm = shell.PrimaryMainForm;
					mainForm.ActiveReference = mann;
					Click(mainForm, "Next");
					Click(mainForm, "Next"); // the last stays
					Assert.Same(fontane, mainForm.ActiveReference);
					Click(mainForm, "Previous");
					Assert.Same(mann, mainForm.ActiveReference);

					mainForm.ReferenceEditorFilterSet.Filters.ReplaceBy(new[] { new ReferenceFilter(new[] { fontane }, ReferenceFilterTypeInternal.CitedReferences) });
					Click(mainForm, "Clear filter");
					Assert.Equal(2, mainForm.GetFilteredReferences().Count);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		/// <summary>
		/// Finds the first available ToolStripButton with exactly this text in any ToolStrip under
		/// the parent. First throws when none matches, so a renamed or hidden button fails the
		/// test.
		/// </summary>
		static void Click(Control parent, string text) => ShellTest.AllControls(parent).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripButton>()).First(item => item.Text == text && item.Available).PerformClick();

	}
}
