using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using PipeData = ZenlaNia.Garvetro.Shell.NativeMethods.GarvetroPickerPipeData;

namespace Garvetro.Tests.Shell
{
	// The pipe server's reader takes the browser picker's requests and carries them out in the open project. The pipe
	// instance is played by a file that holds the request; the server's answer follows it there.
	[Collection("WinForms")]
	public class PickerPipeTests
	{
		internal static object Answer(string folder, PipeData request, Type answerType = null)
		{
			var size = Marshal.SizeOf(typeof(PipeData));
			var buffer = Marshal.AllocHGlobal(size);
			var bytes = new byte[size];
			Marshal.StructureToPtr(request, buffer, false);
			Marshal.Copy(buffer, bytes, 0, size);
			var pipe = Path.Combine(folder, Guid.NewGuid().ToString("N"));
			File.WriteAllBytes(pipe, bytes);
			var stream = new FileStream(pipe, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
			GC.SuppressFinalize(stream);
			typeof(PickerBridge).GetMethod("ReadPipeData", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new NativeMethods.PipeClient { handle = stream.SafeFileHandle } });

			bytes = File.ReadAllBytes(pipe);
			Array.Clear(bytes, 0, size);
			Marshal.Copy(bytes, size, buffer, bytes.Length - size);
			var answer = bytes.Length > size ? Marshal.PtrToStructure(buffer, answerType ?? typeof(PipeData)) : null;
			Marshal.FreeHGlobal(buffer);
			return answer;
		}

		internal static string Content(object answer) => answer == null ? null : ((PipeData)answer).Content;

		// Each import opens the import form over the project's window: the user accepts it, and all its references.
		internal static System.Windows.Forms.Timer AcceptEachImport(Action<ImportForm> reviewed)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				var accept = (Control)System.Windows.Forms.Application.OpenForms.OfType<AcceptImportDialog>().FirstOrDefault()?.Controls.Find("okButton", true)[0];
				var form = System.Windows.Forms.Application.OpenForms.OfType<ImportForm>().FirstOrDefault(item => item.Visible && item.Tag == null);
				if (accept == null && form == null) return;
				if (accept != null) ((Button)accept).PerformClick();
				else
				{
					form.Tag = true;
					reviewed(form);
					// Clicked after the tick: the timer does not tick again while its handler is in the accept dialog.
					form.BeginInvoke((MethodInvoker)((Button)form.Controls.Find("acceptButton", true)[0]).PerformClick);
				}
			};
			timer.Start();
			return timer;
		}

		[Fact]
		public void PickersImportsAndTitleDataLandInTheOpenProjectTheDuplicateCheckFindsThemAndTheCataloguesComeWithCredentials()
		{
			var folder = Path.Combine(Path.GetTempPath(), "pickerpipe-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Program.Settings = ShellSettings.Load(Path.Combine(folder, "Shell.xml"));
			var engine = GarvetroEngine.CreateVolatileEngine();
			var programEngine = ShellTest.UseEngine(engine);
			var transformer = Garvetro.Tests.DataExchange.FetcherTests.LoadTransformer(
				"<RecordLayout><Format>Text</Format><Encoding>65001</Encoding><RecordTagLayout>^[A-Z][A-Z0-9]  - </RecordTagLayout><RecordDelimiter>^ER  - .*$</RecordDelimiter></RecordLayout>" +
				"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Book\"/><FieldMappingTable><FieldMapping referenceType=\"Book\">" +
				"<Field type=\"Title\" tag=\"TI  - \"/><Field type=\"Author\" tag=\"AU  - \"/><Field type=\"Doi\" tag=\"DO  - \"/></FieldMapping></FieldMappingTable></Mapping><FileImportSettings/>");
			transformer.Name = "RIS";
			engine.TransformerManager = new ZenlaNia.Garvetro.DataExchange.DesktopTransformerManager(engine);
			engine.TransformerManager.Add(transformer);
			var project = new Project { Name = "Picked" };
			ShellTest.OnUiThread(() =>
			{
				var shell = Program.CreateShell(project);
				GarvetroCommunicationWindow.Open();
				var reviewed = 0;
				var timer = AcceptEachImport(form =>
				{
					reviewed++;
					Assert.Same(shell.PrimaryMainForm, form.Owner);
				});
				try
				{
					// The picker's hunter import: its text in PickerImport.tmp, the path in the message.
					var importFile = Path.Combine(folder, "PickerImport.tmp");
					File.WriteAllText(importFile, "ImportFormat: RIS\r\nTY  - BOOK\r\nAU  - Herbert, Frank\r\nTI  - Dune\r\nDO  - 10.1000/dune\r\nER  - \r\n");
					Assert.Equal("1", Content(Answer(folder, new PipeData { ClientId = "220120925", Message = "Import", Content = importFile })));

					// A selection sent as the abstract goes into the reference the picker made last.
					File.WriteAllText(importFile, "A desert planet.");
					Assert.Equal("1", Content(Answer(folder, new PipeData { ClientId = "220120925", Message = "AddReferenceTitleData", ReferenceProperty = "Abstract", Content = importFile })));
					var reference = Assert.Single(project.References);
					Assert.Equal(new[] { "Dune", "Herbert", "A desert planet." }, new[] { reference.Title, reference.Authors.Single().LastName, reference.Abstract.Text });
					Assert.Equal("1", Content(Answer(folder, new PipeData { ClientId = "220120925", Message = "DuplicateCheck", Content = "10.1000/DUNE" })));
					Assert.Equal("0", Content(Answer(folder, new PipeData { ClientId = "220120925", Message = "DuplicateCheck", Content = "978-0-441-17271-9" })));

					// The picker's ISBN import: the catalogue's records.
					File.WriteAllText(importFile, "ImportFormat: xml\r\n<References><Reference><Id>r1</Id><ReferenceTypeId>Book</ReferenceTypeId><Title>Solaris</Title>" +
						"<Isbn>978-0-441-17271-9</Isbn><Persons><Person><LastName>Lem</LastName><FirstName>Stanisław</FirstName></Person></Persons></Reference></References>");
					Assert.Equal("1", Content(Answer(folder, new PipeData { ClientId = "220120925", Message = "Import", Content = importFile })));
					Assert.Equal("Lem", project.References.Single(item => item.Title == "Solaris").Authors.Single().LastName);
					Assert.Equal("1", Content(Answer(folder, new PipeData { ClientId = "220120925", Message = "DuplicateCheck", Content = "9780441172719" })));

					// The picker's ISBN catalogues: the favourites, then WorldCat (always offered); each with its stored credentials.
					engine.Settings.DataExchange.OnlineTransformerIsbnFavorites.Add(new ZenlaNia.Garvetro.Settings.DataExchangeFavorite(transformer.Id));
					var credential = new ZenlaNia.Garvetro.Settings.OnlineRequestCredential { Id = transformer.Id, DisplayName = "Catalogue" };
					credential.SetCredentials("ann", "secret", "staff");
					engine.Settings.DataExchange.OnlineRequestCredentials.Add(credential);
					Assert.Equal("2", Content(Answer(folder, new PipeData { ClientId = "220120925", Message = "GetISBNTransformerCount" })));
					var transformerData = typeof(PickerBridge).GetNestedType("TransformerData", BindingFlags.NonPublic);
					var catalogue = Answer(folder, new PipeData { ClientId = "220120925", Message = "GetISBNTransformer", Content = "0" }, transformerData);
					Assert.Equal(new[] { transformer.Id.ToString(), "Catalogue", "ann", "secret", "staff" }, new[] { "Id", "DisplayName", "Username", "Password", "Group" }.Select(field => (string)transformerData.GetField(field).GetValue(catalogue)));

					// Refused, with no answer and nothing imported: a request the bridge does not know, an import naming another file.
					Assert.Null(Answer(folder, new PipeData { ClientId = "220120925", Message = "FormatDisk", Content = importFile }));
					var otherFile = Path.Combine(folder, "Other.ris");
					File.Copy(importFile, otherFile);
					Assert.Null(Answer(folder, new PipeData { ClientId = "220120925", Message = "Import", Content = otherFile }));
					Assert.Equal(2, project.References.Count);
					Assert.Equal(2, reviewed);
				}
				finally
				{
					timer.Dispose();
					GarvetroCommunicationWindow.CloseWindow();
					ShellClose.CloseAnyway(shell);
					programEngine.Dispose();
					engine.Dispose();
				}
			});
		}

		// In a fresh installation, a hunter's RIS record is read by the RIS transformer that ships with the program
		// and lands in the open project, its start and end page as its page range. The transformer's validation goes through: it
		// gives each listed type without a field mapping that of Unknown (it ended at its first such type, logging a
		// KeyNotFoundException 'Unknown', while Unknown was not listed).
		[Fact]
		public void HuntersRisRecordIsReadByTheTransformerThatShipsWithTheProgram()
		{
			var root = Path.Combine(Path.GetTempPath(), "pickerris-" + Guid.NewGuid().ToString("N"));
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				{
					// The catalogue reads its folder on a worker thread from the engine's start on; the built-in ones come last.
					var manager = Program.Engine.TransformerManager;
					Assert.True(System.Threading.SpinWait.SpinUntil(() => manager.AllTransformers.ToArray().Contains(ZenlaNia.Garvetro.DataExchange.TransformerManager.CopyOrMoveToProjectTransformer), 10000));
					Assert.True(manager.AllTransformers.Single(transformer => transformer.Name == "RIS").Mapping.FieldMappingCollection.HasMappingForReferenceType(ZenlaNia.Garvetro.DataExchange.ImportReferenceType.JournalArticle));
					var path = Path.Combine(root, "Picked.ctv6");
					ShellTest.Pump(ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Picked" }, System.Threading.CancellationToken.None));
					Program.OpenProject(null, path);
					ShellTest.PumpUntil(() => Program.ProjectShells.Count > 0);
					GarvetroCommunicationWindow.Open();
					var timer = AcceptEachImport(form => { });
					try
					{
						var importFile = Path.Combine(root, "PickerImport.tmp");
						File.WriteAllText(importFile, "ImportFormat: RIS\r\nTY  - JOUR\r\nAU  - Lem, Stanisław\r\nTI  - Solaris\r\nJO  - Science Fiction Studies\r\nPY  - 1961\r\n" +
							"VL  - 3\r\nSP  - 113\r\nEP  - 129\r\nDO  - https://doi.org/10.1000/solaris\r\nER  - \r\n");
						Assert.Equal("1", Content(Answer(root, new PipeData { ClientId = "220120925", Message = "Import", Content = importFile })));

						var reference = Assert.Single(Program.ActiveProjectShell.Project.References);
						Assert.Same(ReferenceType.JournalArticle, reference.ReferenceType);
						Assert.Equal(new[] { "Solaris", "Lem", "Science Fiction Studies", "1961", "3", "113-129", "10.1000/solaris" },
							new[] { reference.Title, reference.Authors.Single().LastName, reference.Periodical.Name, reference.Year, reference.Volume, reference.PageRange.ToString(), reference.Doi });
					}
					finally
					{
						timer.Dispose();
						GarvetroCommunicationWindow.CloseWindow();
					}
				}
			});
		}
	}
}
