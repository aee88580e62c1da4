using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class KnowledgeItemTextFormPageRangeTests
	{
		[Fact]
		public void ANewTextKnowledgeItemWithoutAReferenceTakesNoPageRange()
		{
			KnowledgeItemTextFormTests.InProjectWindow(reference => { }, (shell, reference) =>
			{
				shell.PrimaryMainForm.ActiveWorkspace = MainFormWorkspace.KnowledgeOrganizer;
				MainFormMenuTests.ClickMenu(shell.PrimaryMainForm, "Knowledge items", "New text knowledge item");
				var form = shell.PrimaryMainForm.OwnedForms.OfType<KnowledgeItemTextForm>().Single();
				Application.DoEvents();
				// The page range of a knowledge item without a reference would be dropped: its box takes no input.
				Assert.False(form.Controls.Find("pageRangeEditor", true).Single().Enabled);
				form.Close();
			});
		}
	}
}
