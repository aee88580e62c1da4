using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Controls.Preview;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class PreviewPaneTests
	{
		[Fact]
		public void TheProjectWindowsPreviewShowsTheSelectedReferencesLinkedFileOrThePageToAddOne()
		{
			// A project as the program opens it (the pane reads its permissions).
			using var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			var imagePath = temp.WriteFile("cover scan.png", string.Empty);
			using (var bitmap = new Bitmap(40, 60)) bitmap.Save(imagePath, ImageFormat.Png);
			var project = temp.Project;
			var withFile = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
			var withoutLocation = new Reference(project, ReferenceType.Book) { Title = "Buddenbrooks" };
			project.References.Add(withFile);
			project.References.Add(withoutLocation);
			var location = withFile.Locations.Add(LocationType.ElectronicAddress, imagePath, string.Empty);

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					var preview = form._previewControl;

					// Selecting the reference in the list shows its linked image file in the pane.
					form.ActiveReference = withFile;
					Application.DoEvents();
					Assert.Equal(PreviewType.ImageViewer, preview.ActivePreviewType);
					Assert.Same(location, preview.ActiveLocation);
					Assert.Equal(imagePath, preview.ActiveUri.LocalPath);

					// A reference without a location gets the page that offers to add one.
					form.ActiveReference = withoutLocation;
					Application.DoEvents();
					Assert.Equal(PreviewType.ReferenceHasNoLocations, preview.ActivePreviewType);
					Assert.Null(preview.ActiveLocation);

					// A linked file that is gone is reported as not found.
					File.Delete(imagePath);
					preview.ShowLocationPreview(location);
					Assert.Equal(PreviewType.FileNotFound, preview.ActivePreviewType);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void AnAddressGetsItsPreviewTypeByItsFileTypeAndScheme()
		{
			Assert.Equal(PreviewType.Pdf, PreviewControl.EvaluatePreviewType(new Uri(@"C:\Papers\Study.PDF")));
			Assert.Equal(PreviewType.Pdf, PreviewControl.EvaluatePreviewType(new Uri("https://example.org/files/study.pdf?download=1")));
			Assert.Equal(PreviewType.Epub, PreviewControl.EvaluatePreviewType(new Uri(@"C:\Books\novel.epub")));
			Assert.Equal(PreviewType.ImageViewer, PreviewControl.EvaluatePreviewType(new Uri(@"C:\Covers\front.jpeg")));
			Assert.Equal(PreviewType.MediaPlayer, PreviewControl.EvaluatePreviewType(new Uri(@"C:\Talks\lecture.mp4")));
			// A web page without a known file type is browsed; a local file of another type goes to the Windows preview.
			Assert.Equal(PreviewType.Browser, PreviewControl.EvaluatePreviewType(new Uri("https://example.org/article/42")));
			Assert.Equal(PreviewType.Browser, PreviewControl.EvaluatePreviewType(new Uri(@"C:\Notes\page.html")));
			Assert.Equal(PreviewType.WindowsPreview, PreviewControl.EvaluatePreviewType(new Uri(@"C:\Papers\draft.docx")));
			// Another scheme, or no address, has no preview.
			Assert.Equal(PreviewType.Unknown, PreviewControl.EvaluatePreviewType(new Uri("mailto:author@example.org")));
			Assert.Equal(PreviewType.Unknown, PreviewControl.EvaluatePreviewType(null));
		}
	}
}
