using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Controls.Preview;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class PreviewCoverToolsTests
	{
		[Fact]
		public void TheProjectWindowsCoverPageOffersOnlyTheToolsMenuWithImportNotThePdfTools()
		{
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var cover = new Reference(temp.Project, ReferenceType.Book) { Title = "Book", CoverPath = temp.WriteFile("front.png", string.Empty) };
			// WriteFile only gives the path; the 30×40 PNG then replaces the empty file, so the
			// cover has an image to show.
			using (var bitmap = new Bitmap(30, 40)) bitmap.Save(cover.CoverPath.ToString(), ImageFormat.Png);
			temp.Project.References.Add(cover);

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(temp.Project);
				try
				{
					var form = shell.PrimaryMainForm;
					form._previewControl.ShowNoPreview(); // a page without an address first: it hides Open
					form.ActiveReference = cover;
					Application.DoEvents();
					Assert.Equal(PreviewType.ReferenceCover, form._previewControl.ActivePreviewType);
					var tools = ShellTest.AllControls(form._previewControl).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripDropDownItem>()).First(item => item.Text == "Tools");
					tools.ShowDropDown();
					// Counts the strip's own items and the opened drop-down's items, keeping only
					// the Available ones.
					var shown = tools.Owner.Items.Cast<ToolStripItem>().Concat(tools.DropDownItems.Cast<ToolStripItem>()).Where(item => item.Available).Select(item => item.Text).ToList();
					// The cover page's tools are the tools menu's Import and Open (the cover's file); the PDF tools (Pan, Select text, Export...) are not offered.
					Assert.Contains("Import", shown);
					Assert.Contains("Open", shown);
					Assert.DoesNotContain("Export", shown);
					Assert.DoesNotContain("Pan", shown);
				}
				finally
				{
					// In finally, so a failed assert still closes the shell.
					ShellClose.CloseAnyway(shell);
				}
			});
		}

	}
}
