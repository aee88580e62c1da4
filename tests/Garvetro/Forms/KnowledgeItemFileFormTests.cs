using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Controls.Preview;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class KnowledgeItemFileFormTests
	{

		[Fact]
		public void TheFileFormPreviewsTheKnowledgeItemsFileAndSavesItsEntriesWhenItCloses()
		{
			using (var temp = EngineProject.Start())
			using (ShellTest.UseEngine(temp.Engine))
			{
				Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
				var imagePath = Path.Combine(temp.Root, "figure 3.png");
				// A real PNG file, so the preview can open it in the image viewer.
				using (var bitmap = new Bitmap(30, 20)) bitmap.Save(imagePath, ImageFormat.Png);
				var project = temp.Project;
				var reference = new Reference(project, ReferenceType.Book) { Title = "Apples and Pears" };
				project.References.Add(reference);
				// The File type with an image address is what opens the file form that the next
				// lines cast to.
				var figure = new KnowledgeItem(reference, QuotationType.Summary) { KnowledgeItemType = KnowledgeItemType.File, CoreStatement = "Figure", Address = imagePath };
				reference.Quotations.Add(figure);

				ShellTest.OnUiThread(() =>
				{
					var shell = Program.CreateShell(project);
					try
					{
						// The project opens a file knowledge item in the file form.
						var form = (KnowledgeItemFileForm)shell.ShowKnowledgeItemFormForExistingItem(shell.PrimaryMainForm, figure);
						// Lets the form load its preview before the preview is checked.
						Application.DoEvents();
						var preview = (PreviewControl)form.Controls.Find("previewControl", true).Single();
						Assert.Equal(PreviewType.ImageViewer, preview.ActivePreviewType);
						Assert.Same(figure, preview.ActiveKnowledgeItem);

						var coreStatementEditor = (TextEditor)form.Controls.Find("coreStatementEditor", true).Single();
						Assert.Equal("Figure", coreStatementEditor.Text);
						coreStatementEditor.Text = "Figure 3: yield";
						// Nothing reaches the knowledge item before the form takes its entries: its Save tool, or closing.
						Assert.Equal("Figure", figure.CoreStatement);
						// Captions are compared without "&", so mnemonic markers do not matter.
						ToolStripItem Tool(string caption) => ShellTest.AllControls(form).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).First(item => item.Text.Replace("&", "") == caption);
						Tool("Save").PerformClick();
						Assert.Equal("Figure 3: yield", figure.CoreStatement);
						// A core statement saved from the form is marked as a manual update.
						Assert.Equal(UpdateType.Manual, figure.CoreStatementUpdateType);

						coreStatementEditor.Text = "Figure 3: yield per tree";
						// Closing takes the entries as Save does, so the second edit reaches the
						// item without a Save.
						Tool("Close").PerformClick();
						Application.DoEvents();
						Assert.True(form.IsDisposed);
						Assert.Equal("Figure 3: yield per tree", figure.CoreStatement);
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
