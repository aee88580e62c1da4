using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shell;
using PipeData = ZenlaNia.Garvetro.Shell.NativeMethods.GarvetroPickerPipeData;

namespace Garvetro.Tests.Shell
{
	// A hunter's RIS records through the bridge's import, read by the RIS transformer that ships with the program and
	// accepted (all of them) through the import form into a new project of the running program.
	[Collection("WinForms")]
	public class PickerRisImportTests
	{
		static void Import(string records, Action<Project> check)
		{
			// A new folder per call, so no two imports share a program root.
			var root = Path.Combine(Path.GetTempPath(), "pickerris-" + Guid.NewGuid().ToString("N"));
			ShellTest.OnUiThread(() =>
			{
				using (ShellTest.StartProgram(root))
				{
					var manager = Program.Engine.TransformerManager;
					// Waits up to 10 seconds for the transformers to load; the assert fails if
					// they never do.
					Assert.True(System.Threading.SpinWait.SpinUntil(() => manager.AllTransformers.ToArray().Contains(ZenlaNia.Garvetro.DataExchange.TransformerManager.CopyOrMoveToProjectTransformer), 10000));
					var path = Path.Combine(root, "Picked.ctv6");
					ShellTest.Pump(ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Picked" }, System.Threading.CancellationToken.None));
					Program.OpenProject(null, path);
					// Waits until the project's shell is open, because the import goes into the
					// active project.
					ShellTest.PumpUntil(() => Program.ProjectShells.Count > 0);
					GarvetroCommunicationWindow.Open();
					// Accepts every import form unchanged; the timer is disposed in finally so it
					// stops acting after this test.
					var timer = PickerPipeTests.AcceptEachImport(form => { });
					try
					{
						var importFile = Path.Combine(root, "PickerImport.tmp");
						// A format line, then the RIS records with CRLF line ends, each closed by
						// "ER  - ".
						File.WriteAllText(importFile, "ImportFormat: RIS\r\n" + records);
						Assert.Equal("1", PickerPipeTests.Content(PickerPipeTests.Answer(root, new PipeData { ClientId = "220120925", Message = "Import", Content = importFile })));
						check(Program.ActiveProjectShell.Project);
					}
					finally
					{
						timer.Dispose();
						GarvetroCommunicationWindow.CloseWindow();
					}
				}
			});
		}

		[Fact]
		public void AcceptedBookChapterKeepsItsBook()
		{
			Import("TY  - CHAP\r\nAU  - Searle, John\r\nTI  - Minds, brains, and programs\r\nT2  - The Philosophy of Mind\r\nED  - Heil, John\r\nPY  - 1980\r\nPB  - Oxford University Press\r\nER  - \r\n", project =>
			{
				var chapter = project.References.Single(reference => reference.Title == "Minds, brains, and programs");
				Assert.Same(project.References.Single(reference => reference.Title == "The Philosophy of Mind"), chapter.ParentReference);
				// The short title joins author, year and title: "Searle 1980 – Minds, brains, and
				// programs".
				Assert.Equal(new[] { "Searle 1980 – Minds, brains, and programs", "Heil", "Oxford University Press" }, new[] { chapter.ShortTitle, chapter.ParentReference.Editors.Single().LastName, chapter.ParentReference.Publishers.Single().Name });
			});
		}

		[Fact]
		public void EndPageJoinsTheStartPageWhereverItStands()
		{
			Import("TY  - JOUR\r\nTI  - A\r\nVL  - 7\r\nEP  - 44\r\nSP  - 31\r\nER  - \r\nTY  - JOUR\r\nTI  - B\r\nSP  - 1\r\nIS  - 5\r\nEP  - 12\r\nER  - \r\n" +
				"TY  - JOUR\r\nTI  - C\r\nPY  - 1843\r\nEP  - 777\r\nER  - \r\n", project =>
			{
				// Title|Year|Volume|Number|Pages: A's EP comes before its SP and still gives
				// "31-44"; C has an end page but no start page and ends with an empty page range.
				Assert.Equal(new[] { "A||7||31-44", "B|||5|1-12", "C|1843|||" }, project.References.OrderBy(reference => reference.Title).Select(reference =>
					string.Join("|", reference.Title, reference.Year, reference.Volume, reference.Number, reference.PageRange.ToString())));
			});
		}

		[Fact]
		public void ChaptersOfOneBookShareItAndKeepTheirPages()
		{
			const string book = "T2  - The Mind's I\r\nED  - Hofstadter, Douglas\r\nPY  - 1981\r\nPB  - Basic Books\r\n";
			// A's empty EP leaves "55"; B's SP already holds "113-129", so the same EP 129 is not
			// added again.
			Import("TY  - CHAP\r\nTI  - A\r\n" + book + "SP  - 55\r\nEP  - \r\nER  - \r\nTY  - CHAP\r\nTI  - B\r\n" + book + "SP  - 113-129\r\nEP  - 129\r\nER  - \r\n" +
				"TY  - CHAP\r\nTI  - C\r\nT2  - Brainstorms\r\nED  - Dennett, Daniel\r\nPY  - 1981\r\nPB  - Basic Books\r\nER  - \r\n", project =>
			{
				Assert.Equal(new[] { "A|55|Hofstadter 1981 – The Mind's I", "B|113-129|Hofstadter 1981 – The Mind's I", "C||Dennett 1981 – Brainstorms" }, project.References.Where(reference => reference.ParentReference != null)
					.OrderBy(reference => reference.Title).Select(reference => string.Join("|", reference.Title, reference.PageRange.ToString(), reference.ParentReference.ShortTitle)));
				// Only the two books have no parent, so A and B share one book.
				Assert.Equal(2, project.References.Count(reference => reference.ParentReference == null));
			});
		}
	}
}
