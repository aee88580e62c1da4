/*
 * Builds transformers from inline XML and runs the fetchers they select over in-memory text or a
 * temporary workbook, checking the raw records that come out. LoadTransformer is shared with
 * ImporterTests. FetchText puts the transformer and the content into a
 * FileImportDataExchangeProperty before fetching, so the property is in place by the time
 * FetchAsync runs. Text, tabular, Calc and XML layouts are each covered, with the fetcher built
 * directly or chosen by FetcherFactory from the layout's Format.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// Files are read through a transformer's record layout into raw records for the mapping.
	public class FetcherTests
	{
		internal static Transformer LoadTransformer(string body)
		{
			var transformer = new Transformer();
			// Only the body differs between tests: the wrapper adds the Id and Name elements, and
			// Load gets a name with the transformer file extension along with the stream.
			var xml = "<Transformer><Id>0f3c1a52-9a4e-4d53-8a1e-2b3c4d5e6f70</Id><Name>Test</Name>" + body + "</Transformer>";
			using(var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
				transformer.Load(stream, "Test.GarvetroTX");
			return transformer;
		}

		static Task<IFetchResultSet> FetchText(Fetcher fetcher, Transformer transformer, string content)
		{
			// The transformer and the text travel together in the property, so FetchAsync reads
			// the text from Content and no file name is set.
			fetcher.DataExchangeProperty = new FileImportDataExchangeProperty { Transformer = transformer, Content = content };
			return fetcher.FetchAsync(CancellationToken.None);
		}

		[Fact]
		public async Task AnselAndMab2DiacriticsPrecedingTheLetterBecomeUnicode()
		{
			// string.Format turns {{2}} into {2}. A tag is therefore two capital letters and a
			// space, such as "AU ", and an empty line ends a record. {0} receives the encoding
			// number.
			var layout = "<RecordLayout><Format>Text</Format><Encoding>{0}</Encoding><RecordTagLayout>^[A-Z]{{2}} </RecordTagLayout><RecordDelimiter>^$</RecordDelimiter></RecordLayout>";
			// The same layout loaded with Encoding 0 and with Encoding 1 gives the two
			// transformers that this test calls ansel and mab2.
			var ansel = LoadTransformer(string.Format(layout, "0"));
			var mab2 = LoadTransformer(string.Format(layout, "1"));

			var fromAnsel = await FetchText(new TextFetcher(ansel), ansel, "AU M\u00E8uller, \u00A5lise\r\nTI Fran\u00F0cais");
			var fromMab2 = await FetchText(new TextFetcher(mab2), mab2, "AU M\u00C8uller\r\nTI Caf\u00C2e");

			// In both inputs the diacritic code stands before the letter it marks, and the
			// expected record holds the single composed letter in its place.
			Assert.Equal("AU Müller, Ælise\r\nTI Français", await fromAnsel.GetRecordAsync(0, CancellationToken.None));
			Assert.Equal("AU Müller\r\nTI Café", await fromMab2.GetRecordAsync(0, CancellationToken.None));
		}

		[Fact]
		public async Task TabularLinesBecomeNumberedFieldsWithoutTheHeader()
		{
			var transformer = LoadTransformer(
				"<RecordLayout><Format>TextTabular</Format><TagDelimiter>;</TagDelimiter></RecordLayout>" +
				"<FileImportSettings><FirstLineIsHeader>true</FirstLineIsHeader></FileImportSettings>");

			// The header line Title;Year is dropped. Each later line becomes a record whose
			// columns are numbered from zero, so Dune;1965 gives £0:Dune and £1:1965, one per
			// line, followed by an empty line. The blank input line adds no record, which is why
			// the count is two.
			var records = await FetchText(new TabularTextFilter(transformer), transformer, "Title;Year\nDune;1965\n\nSolaris;1961\n");

			Assert.Equal(2, records.Count);
			Assert.Equal("£0:Dune\n£1:1965\n\n", await records.GetRecordAsync(0, CancellationToken.None));
		}

		[Fact]
		public void ACalcSheetThatCannotBeReadFailsTheFetchAndAnEmptyOneFetchesNothing()
		{
			var transformer = LoadTransformer("<RecordLayout><Format>Calc</Format></RecordLayout><FileImportSettings><FirstLineIsHeader>true</FirstLineIsHeader></FileImportSettings>");
			// A Query naming a temp file that does not exist makes Fetch throw. The second fetcher
			// reads a workbook built with an empty sheet and no shared strings, and it yields zero
			// records.
			using(var fetcher = new CalcFetcher(transformer) { Query = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".xlsx"), SheetName = "Books" })
				Assert.Throws<FileNotFoundException>(() => fetcher.Fetch());
			// The fetcher deletes its converted workbook when disposed.
			using(var fetcher = new CalcFetcher(transformer) { Query = ImporterTests.Workbook("", null), SheetName = "Books" })
				Assert.Equal(0, fetcher.Fetch().Count);
		}

		[Fact]
		public async Task PatentXmlDocumentsBecomeTaggedRecords()
		{
			var xml = "<PATENTS><DOCUMENT><PN-LIST><PN><XPN>EP1234567</XPN><KIND>A1</KIND></PN><PN><XPN>US7654321</XPN><KIND>B2</KIND></PN></PN-LIST></DOCUMENT></PATENTS>";
			// Handed over as text, as the picker's import does; the record layout's format picks the fetcher.
			var transformer = LoadTransformer("<RecordLayout><Format>Xml</Format></RecordLayout>");
			// The cast expects FetcherFactory to return a Filter for the Xml format, and the using
			// disposes it after the fetch.
			using(var filter = (Filter)new FetcherFactory().Create(transformer, new FileImportDataExchangeProperty { Content = xml }))
			{
				var records = await filter.FetchAsync(CancellationToken.None);

				Assert.Equal(1, records.Count);
				// Both PN entries are joined under one XPN_£££ tag, each written as number then
				// kind, separated by a semicolon.
				Assert.Contains("XPN_£££: EP1234567 A1; US7654321 B2", await records.GetRecordAsync(0, CancellationToken.None));
			}
			// The factory picks AccessFetcher from the Format alone, even when the property is
			// empty.
			Assert.IsType<AccessFetcher>(new FetcherFactory().Create(LoadTransformer("<RecordLayout><Format>Access</Format></RecordLayout>"), new FileImportDataExchangeProperty()));
		}

		[Fact]
		public async Task PatentAbstractKeepsItsText()
		{
			var xml = "<PATENTS><DOCUMENT><AB original=\"EN\">A desert planet.</AB></DOCUMENT></PATENTS>";
			var transformer = LoadTransformer("<RecordLayout><Format>Xml</Format></RecordLayout>");
			using(var filter = (Filter)new FetcherFactory().Create(transformer, new FileImportDataExchangeProperty { Content = xml }))
			{
				var record = await (await filter.FetchAsync(CancellationToken.None)).GetRecordAsync(0, CancellationToken.None);

				Assert.Contains("AB_£££: A desert planet.", record);
				// The original attribute of AB turns up as its own ISSUECOUNTRY_£££ line next to
				// the abstract text.
				Assert.Contains("ISSUECOUNTRY_£££: EN", record);
			}
		}
	}
}
