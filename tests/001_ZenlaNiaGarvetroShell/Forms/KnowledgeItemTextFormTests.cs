using System.IO;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Controls.WordProcessor;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class KnowledgeItemTextFormTests
	{
		[Fact]
		public void TextTypedIntoTheWordProcessorLandsInTheKnowledgeItemWhenTheFormCloses()
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var project = temp.Project;
				var reference = new Reference(project, ReferenceType.Book) { Title = "Apples and Pears" };
				project.References.Add(reference);
				var idea = new KnowledgeItem(reference, QuotationType.Idea) { CoreStatement = "Pears", TextRtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard\f0 Old text\par}" };
				reference.Quotations.Add(idea);

				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(project);
					try
					{
						// The knowledge organizer's Edit opens the selected knowledge item's form.
						shell.PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.KnowledgeOrganizer;
						((ListView)shell.PrimaryMainForm.Controls.Find("knowledgeOrganizerGrid", true)[0]).Items[0].Selected = true;
						MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "Knowledge items", "Edit...");
						var form = (KnowledgeItemTextForm)shell.PrimaryMainForm.OwnedForms[shell.PrimaryMainForm.OwnedForms.Length - 1];
						Application.DoEvents();
						var wordProcessor = (WordProcessorControl)form.GetControl(KnowledgeItemTextFormControlId.TextEditor);
						Assert.Equal("Old text", wordProcessor.Editor.Text.TrimEnd());
						Assert.False(wordProcessor.Editor.ReadOnly);

						wordProcessor.Editor.Focus();
						wordProcessor.Editor.Text = "Pears grow on trees";
						// Nothing reaches the knowledge item before the form takes its entries.
						Assert.Equal("Old text", idea.Text);
						form.Close();
						Application.DoEvents();

						Assert.Equal("Pears grow on trees", idea.Text);
						Assert.Contains("Pears grow on trees", idea.TextRtf);
						Assert.Equal("Pears", idea.CoreStatement);
					}
					finally
					{
						ShellClose.CloseAnyway(shell);
					}
				});
			}
		}
	}
}
