using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Shell
{
	[Collection("WinForms")]
	public class PickerBridgeTests
	{
		// An ISBN import of the browser picker (its catalogue records) lands in the open project, its ISBN is then found by the
		// duplicate check, and a selection and an image sent as title data go into the imported reference.
		[Fact]
		public void PickerImportLandsInTheOpenProjectAndItsIsbnIsFound()
		{
			Program.Settings = ShellSettings.Load(Path.Combine(Path.GetTempPath(), "s001-" + Guid.NewGuid().ToString("N"), "Shell.xml"));
			var project = new Project { Name = "Picked" };
			var shell = Program.CreateShell(project, false);
			GarvetroCommunicationWindow.Open();
			try
			{
				GarvetroCommunicationWindow.PerformMessage(PickerActionType.Import, "ImportFormat: xml\r\n<References><Reference><Id>r1</Id><ReferenceTypeId>Book</ReferenceTypeId>" +
					"<Title>Dune</Title><Year>1965</Year><Isbn>978-0-441-17271-9</Isbn><Persons><Person><LastName>Herbert</LastName><FirstName>Frank</FirstName></Person></Persons></Reference></References>", IntPtr.Zero);
				GarvetroCommunicationWindow.PerformMessage(PickerActionType.AddReferenceTitleData, "Abstract\r\nA desert planet.", IntPtr.Zero);
				var image = new System.Drawing.ImageConverter().ConvertTo(new System.Drawing.Bitmap(2, 3), typeof(byte[]));
				GarvetroCommunicationWindow.PerformMessage(PickerActionType.AddReferenceTitleData, "CoverFilePath\r\n" + Convert.ToBase64String((byte[])image, Base64FormattingOptions.InsertLineBreaks), IntPtr.Zero);

				var reference = Assert.Single(project.References);
				Assert.Equal(new[] { "Book", "Dune", "Herbert", "A desert planet." }, new[] { reference.ReferenceType.ToString(), reference.Title, reference.Authors.Single().LastName, reference.Abstract.Text });
				Assert.Equal(3, System.Drawing.Image.FromFile(Path.Combine(project.Addresses.GetFolderPath(GarvetroFolder.Covers), reference.CoverPath.OriginalString)).Height);
				Assert.True(project.References.ContainsIdentifier("9780441172719"));
				Assert.False(project.References.ContainsIdentifier("10.1000/9780441172719"));
			}
			finally
			{
				GarvetroCommunicationWindow.CloseWindow();
				shell.Close();
			}
		}

		// A content message whose first field names another file than the picker's import file is refused.
		[Fact]
		public void PickerMessageNamingAnotherFileIsRefused()
		{
			var path = Path.GetTempFileName();
			Assert.Throws<InvalidDataException>(() => NativeMethods.ReadPipeContent(new NativeMethods.GarvetroPickerPipeData { ClientId = "220120925", Message = "Import", Content = path }));
			File.Delete(path);
		}
	}
}
