/*
 * Starts a desktop engine with a new local project in a temp folder and drives its import paths
 * end to end: transformers read from the mappings folder or fetched from a back office, records
 * imported from text, from a DOI lookup and from a paged web search. Every outside server is a
 * LocalServer on this machine whose handler maps a request's path and query to a status, a body
 * and a Content-Disposition header. Loaded must be called before a test reads the transformer
 * list, because the catalogue fills on a worker thread. The SQLiteAlone collection keeps these
 * tests from running in parallel with the other classes in it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	/// <summary>The jobs that run through the engine's transformer catalogue and the back office, both on this machine.</summary>
	[Collection(nameof(Garvetro.Tests.Engine.SQLiteAlone))]
	public class OnlineJobTests
	{
		/// <summary>
		/// Builds the XML of a transformer file: Id and Name elements followed by the caller's
		/// body, such as Ris, inside one Transformer root. The parts are joined without escaping,
		/// so the name and the body must already be valid XML text.
		/// </summary>
		static string TransformerFile(Guid id, string name, string body) =>
			"<Transformer><Id>" + id + "</Id><Name>" + name + "</Name>" + body + "</Transformer>";

		/// <summary>The catalogue reads its folder on a worker thread from the engine's start on; the built-in transformers come last.</summary>
		static Transformer[] Loaded(TransformerManager manager)
		{
			// Polls for up to 10000 ms until the built-in copy-or-move transformer is listed.
			// Because the built-ins come last, its presence means the whole folder has been read.
			// On a timeout SpinUntil returns false and the assert fails, so a partial list is
			// never returned.
			Assert.True(SpinWait.SpinUntil(() => manager.AllTransformers.ToArray().Contains(TransformerManager.CopyOrMoveToProjectTransformer), 10000));
			// ToArray takes one snapshot, so every later assert sees the same fixed list.
			return manager.AllTransformers.ToArray();
		}

		/// <summary>
		/// Transformer body used by several tests. A record tag is two capital letters or digits
		/// (the first a letter), two spaces and "- " at the start of a line, and a line that starts
		/// with "ER  - " ends a record. Every record becomes a Book, and the TI and AU tags fill
		/// Title and Author.
		/// </summary>
		const string Ris =
			"<RecordLayout><Format>Text</Format><Encoding>65001</Encoding><RecordTagLayout>^[A-Z][A-Z0-9]  - </RecordTagLayout>" +
			"<RecordDelimiter>^ER  - .*$</RecordDelimiter></RecordLayout>" +
			"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Book\"/><FieldMappingTable><FieldMapping referenceType=\"Book\">" +
			"<Field type=\"Title\" tag=\"TI  - \"/><Field type=\"Author\" tag=\"AU  - \"/></FieldMapping></FieldMappingTable></Mapping><FileImportSettings/>";

		// The program picks the transformer of the engine's catalogue by its name and imports a file's records into the project.
		[Fact]
		public async Task RecordsAreImportedThroughTheTransformerTheEnginePicksByName()
		{
			// The callback runs before the engine is created and is given the mappings folder, so
			// both files are in place when the catalogue's worker first reads that folder.
			using var engineProject = await EngineProject.StartAsync(mappings =>
			{
				// CreateDirectory does nothing if the folder exists; in the new temp root it
				// creates the folder.
				Directory.CreateDirectory(mappings);
				File.WriteAllText(Path.Combine(mappings, "RIS.GarvetroTX"), TransformerFile(Guid.NewGuid(), "RIS", Ris));
				// A file that is no transformer is left out; the others still load.
				File.WriteAllText(Path.Combine(mappings, "Broken.GarvetroTX"), "<Transformer><Id>not a transformer");
			});
			var project = engineProject.Project;

			// Waits for the complete list, so that Single and DoesNotContain do not race the
			// worker thread.
			var transformers = Loaded(engineProject.Engine.TransformerManager);
			var transformer = transformers.Single(item => item.Name == "RIS");
			Assert.DoesNotContain(transformers, item => item.FileName == "Broken.GarvetroTX");

			// Two records, each ending at an "ER  - " line, so the importer must report 2. The
			// second author's non-ASCII letter must survive the import.
			var text = "TY  - BOOK\r\nTI  - Dune\r\nAU  - Herbert, Frank\r\nER  - \r\nTY  - BOOK\r\nTI  - Solaris\r\nAU  - Lem, Stanisław\r\nER  - \r\n";
			// FetcherFactory builds the fetcher for the chosen transformer, and the property hands
			// the text over as Content. The awaited result is compared with the record count.
			using (var importer = new Importer(new FetcherFactory().Create(transformer, new FileImportDataExchangeProperty { Content = text }), project))
				Assert.Equal(2, await importer.StartAsync(CancellationToken.None));

			// The references keep the order of the records in the text.
			Assert.Equal(new[] { "Dune", "Solaris" }, project.References.Select(reference => reference.Title));
			// The imported author is the same object that the project's person list holds under
			// its key, so imported persons are registered in the project.
			Assert.Same(project.Persons.FindKey(project.References[1].Authors.Single().Key), project.References[1].Authors.Single());
			// Importing leaves the project with unsaved changes.
			Assert.True(project.IsDirty);
		}

		// The catalogue can be listed while its worker is still reading the folder; each listing shows the transformers read so far.
		[Fact]
		public async Task CatalogueCanBeListedWhileItsFolderIsRead()
		{
			using var engineProject = await EngineProject.StartAsync();
			// Waits until the engine's own catalogue has finished reading, so the 400 files
			// written next appear only while the second manager below is reading.
			Loaded(engineProject.Engine.TransformerManager);
			// Each file gets a new Guid and a name from "RIS 0" to "RIS 399", which the final
			// count relies on.
			for (var i = 0; i < 400; i++)
				File.WriteAllText(Path.Combine(engineProject.MappingsFolder, "RIS" + i + ".GarvetroTX"), TransformerFile(Guid.NewGuid(), "RIS " + i, Ris));

			// A second manager on the same engine is listed while its worker reads the folder.
			var manager = new DesktopTransformerManager(engineProject.Engine);
			// Loops until the built-in copy-or-move transformer appears, which marks the end of
			// the read. On every pass the custom tabular list must not hold a null entry while it
			// grows.
			while (!manager.AllTransformers.Any(item => item == TransformerManager.CopyOrMoveToProjectTransformer))
				Assert.DoesNotContain(null, manager.CustomTabularTransformers);

			// The null-conditional call skips transformers that have no name. Exactly 400 matches
			// means that no file was lost or listed twice.
			Assert.Equal(400, manager.AllTransformers.Count(item => item.Name?.StartsWith("RIS ") == true));
		}

		// A reference is completed from the DOI register, and the cover of the ISBN found comes from the back office.
		[Fact]
		public async Task CompletingTitleDataMergesTheWorkAndStoresItsCover()
		{
			using var engineProject = await EngineProject.StartAsync();
			string cover;
			// A 4 by 6 pixel PNG is built in memory and becomes the cover that the back office
			// serves, written as "base64:" followed by the Base64 of its bytes.
			using (var bitmap = new Bitmap(4, 6))
			using (var png = new MemoryStream())
			{
				bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
				cover = "base64:" + Convert.ToBase64String(png.ToArray());
			}
			// Declared before the server is built so that the handler can read backOffice.Address.
			// The using below assigns it before the first request, which only arrives with
			// CompleteTitleDataAsync.
			LocalServer backOffice = null;
			// The register answers every request with the same work: a title, one author, an
			// ISBN-13 and the DOI.
			using var register = new LocalServer(request => (200,
				"{\"status\":\"ok\",\"message\":{\"type\":\"book\",\"title\":[\"Dune\"],\"author\":[{\"given\":\"Frank\",\"family\":\"Herbert\"}],\"ISBN\":[\"9780441013593\"],\"DOI\":\"10.1000/dune\"}}", null));
			// Cover/Get answers with a JSON string that holds a cover URL on this same server;
			// that URL returns the PNG, and every other path gets 404.
			using (backOffice = new LocalServer(request => request.Url.AbsolutePath == "/api/Cover/Get"
				? (200, "\"" + backOffice.Address + "/covers/dune.png\"", null)
				: request.Url.AbsolutePath == "/covers/dune.png" ? (200, cover, null) : (404, null, null), isBackOffice: true))
			{
				// The DOI transformer is a static object shared by all tests. Its server address
				// is pointed at the local register here and put back in finally; without that
				// restore, later tests would send requests to this server after it has been
				// disposed.
				var crossRef = CrossRefFetcher.CrossRefTransformer;
				var address = crossRef.OnlineImportSettings.ServerAddress;
				crossRef.OnlineImportSettings.ServerAddress = register.Address;
				try
				{
					// The reference holds only a DOI, which is what the lookup starts from.
					var reference = engineProject.Project.References.Add(new Reference(engineProject.Project) { Doi = "10.1000/dune" });

					// True means that data was found and merged. With downloadCover set, the cover
					// is then requested by the ISBN that the lookup returned.
					Assert.True(await reference.CompleteTitleDataAsync(downloadCover: true));

					Assert.Equal("Dune", reference.Title);
					Assert.Equal("Herbert", reference.Authors.Single().LastName);
					Assert.Equal("9780441013593", reference.Isbn.Isbn13);
					// The first request to the register is the DOI lookup under /works/.
					Assert.Equal("GET /works/10.1000/dune", register.Requests.First());
					// The cover request sends the ISBN-13 and the program's version as query
					// parameters.
					Assert.Contains("GET /api/Cover/Get?isbn=9780441013593&garvetroVersion=" + ServiceManager.GarvetroVersion, backOffice.Requests);
					// CoverPath is relative to the project's covers folder, so the file's
					// existence shows that the PNG was stored there.
					Assert.True(File.Exists(Path.Combine(engineProject.Project.Addresses.GetFolderPath(GarvetroFolder.Covers), (string)reference.CoverPath)));

					// Nothing found: the reference stays as it was.
					var unknown = engineProject.Project.References.Add(new Reference(engineProject.Project) { Title = "Unknown" });
					Assert.False(await unknown.CompleteTitleDataAsync(downloadCover: true));
					Assert.Equal("Unknown", unknown.Title);
				}
				finally
				{
					crossRef.OnlineImportSettings.ServerAddress = address;
				}
			}
		}

		// A transformer that the catalogue lacks is fetched from the back office and kept in the mappings folder;
		// the back office's errors become no transformer, and 407 raises the proxy sign-in flag.
		[Fact]
		public async Task TransformerMissingFromTheCatalogueComesFromTheBackOffice()
		{
			using var engineProject = await EngineProject.StartAsync();
			var known = Guid.NewGuid();
			var proxy = Guid.NewGuid();
			// Only getById is served. The known id gets the transformer file with a suggested name
			// that starts with "../", the proxy id gets 407, and any other id gets 500.
			using var backOffice = new LocalServer(request =>
				request.Url.AbsolutePath != "/api/Transformer/getById" ? (404, null, null)
				: request.QueryString["id"] == known.ToString() ? (200, TransformerFile(known, "Catalogue", Ris), "attachment; filename=\"../Catalogue.GarvetroTX\"")
				: request.QueryString["id"] == proxy.ToString() ? (407, null, null)
				: (500, null, null), isBackOffice: true);
			var manager = engineProject.Engine.TransformerManager;
			Loaded(manager);

			var transformer = await manager.GetByIdAsync(known);

			Assert.Equal("Catalogue", transformer.Name);
			// The file is stored as Catalogue.GarvetroTX inside the mappings folder; the "../" of
			// the suggested name does not take it out of that folder.
			Assert.True(File.Exists(Path.Combine(engineProject.MappingsFolder, "Catalogue.GarvetroTX")));
			// The second call returns the same object from the catalogue without a new request, as
			// the count of 3 below confirms.
			Assert.Same(transformer, await manager.GetByIdAsync(known));

			// A 407 reply yields null and sets the static
			// ServiceManager.ProxyAuthenticationRequired flag.
			Assert.Null(await manager.GetByIdAsync(proxy));
			Assert.True(ServiceManager.ProxyAuthenticationRequired);
			// A 500 reply also yields null and clears the flag again, so the flag follows the
			// latest reply.
			Assert.Null(await manager.GetByIdAsync(Guid.NewGuid()));
			Assert.False(ServiceManager.ProxyAuthenticationRequired);
			// The 3 requests are the known id once, the proxy id and the random id; the repeated
			// lookup of the known id was served from the catalogue.
			Assert.Equal(3, backOffice.Requests.Count(path => path.StartsWith("GET /api/Transformer/getById?id=")));
		}

		// A catalogue that the transformer searches through the back office's web service; records come one by one
		// (Base64, UTF-8) and the search is closed again. A failing search imports nothing.
		[Fact]
		public async Task BackOfficeSearchIsImportedRecordByRecordAndClosed()
		{
			// Builds the GetRecords reply for one record: a JSON array with one object whose Raw
			// field holds the record's UTF-8 bytes in Base64.
			string Raw(string record) => "[{\"Raw\":\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(record)) + "\"}]";
			// Keeps the body of the latest Fetch request, so the asserts can read it after the
			// search.
			string query = null;
			using var backOffice = new LocalServer(request =>
			{
				switch (request.Url.AbsolutePath)
				{
					case "/api/OnlineSearch/Fetch":
						query = new StreamReader(request.InputStream).ReadToEnd();
						// Fetch fails with 500 when the search text is "fail"; otherwise it
						// reports 2 records under the token t7.
						return query.Contains("\"Text\":\"fail\"") ? (500, null, null) : (200, "{\"Count\":2,\"Token\":\"t7\"}", null);
					case "/api/OnlineSearch/GetRecords":
						// Index "0" gets the first record and any other index gets the second.
						return (200, request.QueryString["index"] == "0" ? Raw("TY  - BOOK\r\nTI  - Dune\r\nER  - \r\n") : Raw("TY  - BOOK\r\nTI  - Solaris\r\nAU  - Lem, Stanisław\r\nER  - \r\n"), null);
					default:
						// Every other path, Close included, answers true.
						return (200, "true", null);
				}
			}, isBackOffice: true);
			// Adds online settings to Ris. With UseGarvetro4WebService set, the search goes to the
			// back office's OnlineSearch endpoints above, and a Title search term maps to the
			// attribute value given here.
			var transformer = FetcherTests.LoadTransformer(Ris + "<OnlineImportSettings><ServerAddress>catalogue</ServerAddress><Port>80</Port>" +
				"<UseGarvetro4WebService>true</UseGarvetro4WebService><QuerySettings><SearchAttributes><SearchAttribute type=\"Title\" value=\"4\"/></SearchAttributes></QuerySettings></OnlineImportSettings>");

			// Runs one title search. The importer is given no project, so the records are read
			// from importer.References, and the caller disposes the importer.
			async Task<Importer> SearchAsync(string text)
			{
				var property = new OnlineImportDataExchangeProperty();
				property.SearchTerms.Add(new SearchTerm { SearchAttributeType = SearchAttributeType.Title, Text = text });
				var importer = new Importer(new FetcherFactory().Create(transformer, property), null);
				await importer.StartAsync(CancellationToken.None);
				return importer;
			}

			using (var importer = await SearchAsync("science fiction"))
			{
				Assert.Equal(new[] { "Dune", "Solaris" }, importer.References.Select(reference => reference.Title));
				Assert.Equal("Lem", importer.References[1].Authors.Single().LastName);
			}
			// The Fetch body names the transformer by its Id and carries the search text.
			Assert.Contains("\"TransformerId\":\"" + transformer.Id + "\"", query);
			Assert.Contains("\"Text\":\"science fiction\"", query);
			// Close may arrive after disposal has returned, so the test polls for up to 5 seconds
			// for the request that carries the token t7 from the Fetch reply.
			Assert.True(SpinWait.SpinUntil(() => backOffice.Requests.Contains("GET /api/OnlineSearch/Close?token=t7"), 5000));

			// When Fetch fails, StartAsync does not throw; the import simply ends with no
			// references.
			using (var failed = await SearchAsync("fail"))
				Assert.Empty(failed.References);
		}
	}
}
