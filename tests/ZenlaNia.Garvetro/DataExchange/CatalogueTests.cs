using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// Catalogue searches and the CrossRef register, all on this machine (LocalServer), imported into references.
	public class CatalogueTests
	{
		[Fact]
		public async Task PicaSearchIsImportedRecordByRecord()
		{
			// The search command (/CMD?) is answered with a hit count and a link to the result
			// set. Every other request is a record download, and the first record is the one asked
			// for with FRST=1.
			using var catalogue = new LocalServer(request => (200, request.Url.PathAndQuery.Contains("/CMD?")
				? "<html>2 Treffer. <a href=\"/DB=2.1/SET=7/TTL=1/SHW?FRST=1\">1</a></html>"
				: request.Url.PathAndQuery.Contains("FRST=1&") ? "Titel: Dune\nVerfasser: Herbert, Frank\n" : "Titel: Solaris\nVerfasser: Lem, Stanisław\n", null));
			var server = catalogue.Address;
			var requests = catalogue.Requests;
			var transformer = PicaCatalogue(server);
			var property = new OnlineImportDataExchangeProperty();
			property.SearchTerms.Add(new SearchTerm { SearchAttributeType = SearchAttributeType.Title, Text = "science fiction" });

			using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
			{
				// Two hits give two references, each fetched by a request of its own.
				Assert.Equal(2, await importer.StartAsync(CancellationToken.None));
				Assert.Equal(new[] { "Dune", "Solaris" }, importer.References.Select(reference => reference.Title));
				Assert.Equal("Lem", importer.References[1].Authors.Single().LastName);
			}
			// One search and two downloads are made. The second record is asked for by
			// FRST=2&LAST=2 on the SET and TTL named in the hit page's link.
			Assert.Equal(3, requests.Count);
			// The term is form-encoded, with + for the space. IKT=4 is the value of the Title
			// search attribute, and 2.1 is the database name.
			Assert.Equal("GET /DB=2.1/CMD?ACT=SRCHA&IKT=4&TRM=science+fiction", requests[0]);
			Assert.Equal("GET /DB=2.1/SET=7/TTL=1/DWN?FRST=2&LAST=2&PRS=DEFAULT", requests[2]);
		}

		// Works found in the CrossRef register (here one on this machine) become references.
		[Fact]
		public async Task CrossRefWorksBecomeReferences()
		{
			using var register = new LocalServer(request => (200, "{\"status\":\"ok\",\"message\":{\"items\":[" +
				"{\"type\":\"journal-article\",\"title\":[\"Solaris revisited\"],\"author\":[{\"given\":\"Anna\",\"family\":\"Berg\"}],\"container-title\":[\"Science Fiction Studies\"],\"DOI\":\"10.1000/sfs.1\"}," +
				"{\"type\":\"book-chapter\",\"title\":[\"On Dune\"],\"author\":[{\"given\":\"Ola\",\"family\":\"Lind\"}],\"editor\":[{\"given\":\"Eva\",\"family\":\"Dahl\"}],\"container-title\":[\"Desert Worlds\"]}]}}", null));
			// The transformer is reached through the type, so it is shared. Its server address is
			// pointed at the local server and put back in finally, or later tests would reach this
			// machine.
			var transformer = CrossRefFetcher.CrossRefTransformer;
			var address = transformer.OnlineImportSettings.ServerAddress;
			try
			{
				transformer.OnlineImportSettings.ServerAddress = register.Address;
				var property = new OnlineImportDataExchangeProperty();
				property.SearchTerms.Add(new SearchTerm { SearchAttributeType = SearchAttributeType.Title, Text = "science fiction" });

				using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
				{
					Assert.Equal(2, await importer.StartAsync(CancellationToken.None));
					var article = importer.References[0];
					Assert.Same(ZenlaNia.Garvetro.ReferenceType.JournalArticle, article.ReferenceType);
					Assert.Equal("Science Fiction Studies", article.Periodical.Name);
					Assert.Equal("10.1000/sfs.1", article.Doi);
					var chapter = importer.References[1];
					Assert.Same(ZenlaNia.Garvetro.ReferenceType.Contribution, chapter.ReferenceType);
					// A book-chapter's container title and editors go to its parent reference, not
					// to the chapter.
					Assert.Equal("Desert Worlds", chapter.ParentReference.Title);
					Assert.Equal("Dahl", chapter.ParentReference.Editors.Single().LastName);
				}
				// Unlike the PICA search, the space is encoded as %20 here.
				Assert.Equal("GET /works?query.bibliographic=science%20fiction&rows=20", register.Requests.Single());
			}
			finally
			{
				transformer.OnlineImportSettings.ServerAddress = address;
			}
		}

		[Fact]
		public async Task AlephSearchFollowsTheSessionAndTheExportFile()
		{
			using var catalogue = new LocalServer(request =>
			{
				// The hit page's session link is absolute, built from the request's own origin,
				// while the export link below is relative.
				var origin = request.Url.GetLeftPart(System.UriPartial.Authority);
				return (200, request.Url.PathAndQuery.StartsWith("/F/?")
					? "<html>Records 1 - 1 of 1 <a href=\"" + origin + "/F/S1234?func=short-0\">next</a></html>"
					: request.Url.PathAndQuery.StartsWith("/F/S1234") ? "<html><a href=\"/export/r1.txt\">save</a></html>" : "Titel: Dune\nVerfasser: Herbert, Frank\n", null);
			});
			var server = catalogue.Address;
			var requests = catalogue.Requests;
			var transformer = FetcherTests.LoadTransformer(
				"<RecordLayout><Format>Text</Format><Encoding>65001</Encoding><RecordTagLayout>^\\w+: </RecordTagLayout><RecordDelimiter>^$</RecordDelimiter></RecordLayout>" +
				"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Book\"/><FieldMappingTable><FieldMapping>" +
				"<Field type=\"Title\" tag=\"Titel: \"/><Field type=\"Author\" tag=\"Verfasser: \"/></FieldMapping></FieldMappingTable></Mapping>" +
				"<OnlineImportSettings><ServerAddress>" + server + "</ServerAddress><Port>80</Port><DatabaseName>BIB01</DatabaseName>" +
				"<DatabaseType>Aleph</DatabaseType><QuerySettings><Encoding>65001</Encoding><SearchAttributes><SearchAttribute type=\"Title\" value=\"WTI\"/>" +
				"<SearchAttribute type=\"AnyField\" value=\"WRD\"/></SearchAttributes></QuerySettings></OnlineImportSettings>");
			var property = new OnlineImportDataExchangeProperty();
			property.SearchTerms.Add(new SearchTerm { SearchAttributeType = SearchAttributeType.Title, Text = "dune" });

			using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
			{
				Assert.Equal(1, await importer.StartAsync(CancellationToken.None));
				Assert.Equal("Herbert", importer.References[0].Authors.Single().LastName);
			}
			Assert.Equal(3, requests.Count);
			// The Title attribute's value WTI stands before the term in the CCL query, and the
			// database name goes into local_base.
			Assert.Equal("GET /F/?func=find-c&local_base=BIB01&ccl_term=WTI=dune", requests[0]);
			// Only the start is pinned, so further parameters after the format may follow.
			Assert.StartsWith("GET /F/S1234?func=short-mail&records=RANGE&range=1&format=999", requests[1]);
			// The export file's link is relative to the server, which listens on a port of its own (Aleph's usual 8991).
			Assert.Equal("GET /export/r1.txt", requests[2]);
		}

		/// <summary>
		/// A PICA catalogue on the given server. Text records are tagged "Word: " and split at
		/// empty lines, and Title searches use attribute 4.
		/// </summary>
		static Transformer PicaCatalogue(string server) => FetcherTests.LoadTransformer(
			"<RecordLayout><Format>Text</Format><Encoding>65001</Encoding><RecordTagLayout>^\\w+: </RecordTagLayout><RecordDelimiter>^$</RecordDelimiter></RecordLayout>" +
			"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Book\"/><FieldMappingTable><FieldMapping>" +
			"<Field type=\"Title\" tag=\"Titel: \"/><Field type=\"Author\" tag=\"Verfasser: \"/></FieldMapping></FieldMappingTable></Mapping>" +
			"<OnlineImportSettings><ServerAddress>" + server + "</ServerAddress><Port>80</Port><DatabaseName>2.1</DatabaseName><ElementSet>F</ElementSet>" +
			"<DatabaseType>PICA</DatabaseType><QuerySettings><Encoding>65001</Encoding><SearchAttributes><SearchAttribute type=\"Title\" value=\"4\"/>" +
			"<SearchAttribute type=\"AnyField\" value=\"1016\"/></SearchAttributes></QuerySettings></OnlineImportSettings>");
	}
}
