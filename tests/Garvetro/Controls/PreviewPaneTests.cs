using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using ZenlaNia.Garvetro.Shell.Controls.FileDialogs;
using ZenlaNia.Garvetro.Shell.Controls.Preview;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class PreviewPaneTests
	{
		[Fact]
		public void TheProjectWindowsPreviewShowsTheSelectedReferencesLinkedFileOrThePageToAddOne()
		{
			using var temp = ProjectWithAnImage(out var imagePath, out var withFile, out var withoutLocation, out var location);
			var project = temp.Project;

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
		public void TheFullScreenToolOpensAWindowOfTheProjectThatShowsTheLocationUntilItIsClosed()
		{
			using var temp = ProjectWithAnImage(out _, out var reference, out var other, out var location);
			var project = temp.Project;

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					var preview = form._previewControl;
					form.ActiveReference = reference;
					Application.DoEvents();
					ToolStripButton fullScreenButton() => ShellTest.AllControls(preview).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripButton>()).First(item => item.Text == "Full screen");
					fullScreenButton().PerformClick();
					Application.DoEvents();

					// Another main window of the project, showing only its preview of the location (Xvfb has no window manager to maximize it).
					var fullScreen = Assert.Single(shell.MainForms, window => window != form);
					Assert.True(fullScreen.IsPreviewFullScreenForm && fullScreen.Visible && fullScreen.IsCenterPaneCollapsed);
					Assert.Same(location, fullScreen.PreviewControl.ActiveLocation);

					// The main window's pane, showing another reference and asked for the location, gives way to it instead of loading it.
					preview.ShowLocationPreview(null, other);
					preview.ShowLocationPreview(location);
					Assert.Equal(PreviewType.NoPreview, preview.ActivePreviewType);
					Assert.Null(preview.ActiveLocation);

					// Closed, it leaves the project's full-screen windows and the main window shows the location again.
					fullScreen.Close();
					Application.DoEvents();
					Assert.False(fullScreen.IsPreviewFullScreenForm);
					Assert.Same(location, preview.ActiveLocation);
					Assert.Equal(PreviewType.ImageViewer, preview.ActivePreviewType);

					// Closing the project closes a full-screen window that is still open.
					fullScreenButton().PerformClick();
					var again = Assert.Single(shell.MainForms, window => window != form);
					ShellClose.CloseAnyway(shell);
					Assert.True(again.IsDisposed);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void AddALocalFileCopiesTheChosenFileIntoTheProjectAndThePaneShowsItAsTheReferencesLocation()
		{
			using var temp = ProjectWithAnImage(out var imagePath, out _, out var reference, out _);
			var project = temp.Project;
			Program.Settings.ElectronicLocations.AttachmentAction = AttachmentAction.Copy;

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					var preview = form._previewControl;
					form.ActiveReference = reference;
					Application.DoEvents();
					Assert.Equal(PreviewType.ReferenceHasNoLocations, preview.ActivePreviewType);

					// The link opens the file dialog; the user picks the image there and opens it.
					var timer = new Timer { Interval = 50 };
					timer.Tick += (s, e) =>
					{
						var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(window => window.Controls.Find("copyRadioButton", true).Any());
						if (dialog == null) return;
						timer.Stop();
						var window = dialog.Controls[0];
						window.Controls.OfType<TextBox>().Single(box => box.Anchor.HasFlag(AnchorStyles.Bottom)).Text = imagePath;
						window.Controls.OfType<Button>().Single(button => button.Text == "Open").PerformClick();
					};
					timer.Start();
					var link = (LinkLabel)ShellTest.AllControls(preview).Single(control => control.Name == "newLocationFileUriLabel");
					typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });

					// The file is the reference's location, copied into the project's attachments folder, and the pane shows the copy.
					var location = Assert.Single(reference.Locations);
					ShellTest.PumpUntil(() => location.Address.LinkedResourceType == LinkedResourceType.AttachmentFile && preview.ActivePreviewType == PreviewType.ImageViewer && preview.ActiveUri.LocalPath != imagePath);
					Assert.Same(location, preview.ActiveLocation);
					Assert.Equal(project.GetFolderPath(GarvetroFolder.AttachmentsFolder), Path.GetDirectoryName(preview.ActiveUri.LocalPath));
					Assert.True(File.Exists(imagePath));
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void TheImagePagesZoomValueIsTheImagesZoomAndPlusEnlargesIt()
		{
			using var temp = ProjectWithAnImage(out var imagePath, out var reference, out _, out _);
			using (var bitmap = new Bitmap(400, 300)) bitmap.Save(imagePath, ImageFormat.Png);

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(temp.Project);
				try
				{
					var preview = shell.PrimaryMainForm._previewControl;
					shell.PrimaryMainForm.ActiveReference = reference;
					Application.DoEvents();
					var viewer = ShellTest.AllControls(preview).OfType<ZenlaNia.Controls.ImageViewer>().Single();
					var items = ShellTest.AllControls(preview).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).ToList();
					// The zoom value is the zoom the image is shown at (fitted to the pane), and "+" enlarges it by 10 points.
					var zoom = viewer.Zoom;
					Assert.InRange(400 * zoom, 1, viewer.Parent.ClientSize.Width); // the wide image fits the page's visible width
					Assert.Equal(Convert.ToInt32(zoom * 100) + "%", items.Single(item => item.Text.EndsWith("%")).Text);
					items.Single(item => item.Text == "+").PerformClick();
					Assert.Equal(zoom + 0.1, viewer.Zoom, 2);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		[Fact]
		public void APdfShownAfterTheAddLocationAndImagePagesHasItsToolsAndTheTaskToolAgain()
		{
			using var temp = ProjectWithAnImage(out _, out var image, out var paper, out _);
			var pdfPath = temp.WriteFile("paper.pdf", string.Empty);
			using (var document = new PdfSharp.Pdf.PdfDocument()) { document.AddPage(); document.Save(pdfPath); }

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(temp.Project);
				try
				{
					var form = shell.PrimaryMainForm;
					var preview = form._previewControl;
					// The page to add a location, then an image, then the PDF linked to the first reference.
					form.ActiveReference = paper;
					Application.DoEvents();
					form.ActiveReference = image;
					Application.DoEvents();
					paper.Locations.Add(LocationType.ElectronicAddress, pdfPath, string.Empty);
					form.ActiveReference = paper;
					Application.DoEvents();
					Assert.Equal(PreviewType.Pdf, preview.ActivePreviewType);

					// The image page disabled the PDF's tools, the other page hid the task tool (and its key T): the PDF has both again.
					var taskMenu = ShellTest.AllControls(preview).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripDropDownItem>()).Single(item => item.Text == "Task");
					Assert.True(taskMenu.Enabled);
					taskMenu.ShowDropDown();
					var task = taskMenu.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Task");
					Assert.True(task.Available && task.Enabled);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}

		/// <summary>A project as the program opens it (the pane reads its permissions), with a reference that links an image file and one without a location.</summary>
		static EngineProject ProjectWithAnImage(out string imagePath, out Reference withFile, out Reference withoutLocation, out Location location)
		{
			var temp = EngineProject.Start();
			Program.Settings = ShellSettings.Load(Path.Combine(temp.Root, "Shell.xml"));
			imagePath = temp.WriteFile("cover scan.png", string.Empty);
			using (var bitmap = new Bitmap(40, 60)) bitmap.Save(imagePath, ImageFormat.Png);
			withFile = new Reference(temp.Project, ReferenceType.Book) { Title = "Der Zauberberg" };
			withoutLocation = new Reference(temp.Project, ReferenceType.Book) { Title = "Buddenbrooks" };
			temp.Project.References.Add(withFile);
			temp.Project.References.Add(withoutLocation);
			location = withFile.Locations.Add(LocationType.ElectronicAddress, imagePath, string.Empty);
			return temp;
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

		[Fact]
		public void TheCoverToolStoresTheImagePickedInTheCoverDialogInTheCoversFolderAndShowsIt()
		{
			using var temp = ProjectWithAnImage(out var imagePath, out _, out var reference, out _);
			var project = temp.Project;
			var covers = Directory.CreateDirectory(project.GetFolderPath(GarvetroFolder.Covers)).FullName;
			using (var bitmap = new Bitmap(30, 40)) bitmap.Save(Path.Combine(covers, "old.png"), ImageFormat.Png);
			reference.CoverPath = "old.png";

			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				try
				{
					var form = shell.PrimaryMainForm;
					var preview = form._previewControl;
					// A cover named by its file name alone is taken from the project's covers folder.
					form.ActiveReference = reference;
					Application.DoEvents();
					Assert.Equal(PreviewType.ReferenceCover, preview.ActivePreviewType);
					Assert.Equal(Path.Combine(covers, "old.png"), preview.ActiveUri.LocalPath);

					// The tools menu's Import opens the cover dialog; a broken PDF is refused there, and the image picked after it is
					// copied into the covers folder (a dialog still open after both is cancelled, so that the test ends).
					var broken = temp.WriteFile("scan.pdf", "no PDF");
					var names = new Queue<string>(new[] { broken, imagePath, null });
					using (var timer = new Timer { Interval = 50 })
					{
						timer.Tick += (sender, e) =>
						{
							var window = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.Visible && ShellTest.AllControls(open).OfType<CoverFileDialog>().Any());
							if (window == null) return;
							var name = names.Dequeue();
							if (name == null) { timer.Stop(); window.Close(); return; }
							window.Controls[0].Controls.OfType<TextBox>().Last().Text = name;
							window.Controls[0].Controls.OfType<Button>().Single(button => button.Text == "Open").PerformClick();
						};
						timer.Start();
						var tools = ShellTest.AllControls(preview).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripDropDownItem>()).First(item => item.Text == "Tools");
						tools.ShowDropDown();
						tools.DropDownItems.OfType<ToolStripMenuItem>().First(item => item.Text == "Import").PerformClick();
					}
					var stored = Path.Combine(covers, reference.Id + ".png");
					Assert.Equal(stored, reference.CoverPath.ToString());
					Assert.True(File.Exists(stored) && File.Exists(imagePath));
					Application.DoEvents();
					Assert.Equal(stored, preview.ActiveUri.LocalPath);
				}
				finally
				{
					ShellClose.CloseAnyway(shell);
				}
			});
		}
	}
}
