using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// D1: a text file imported through a transformer's mapping into references of a volatile project.
	public class ImporterTests
	{
		const string RisTransformer =
			"<RecordLayout><Format>Text</Format><Encoding>65001</Encoding><RecordTagLayout>^[A-Z][A-Z0-9]  - </RecordTagLayout>" +
			"<RecordDelimiter>^ER  - .*$</RecordDelimiter></RecordLayout>" +
			"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Unknown\">" +
			"<Field type=\"ReferenceType\" referenceType=\"Book\" tag=\"TY  - \" requiredPattern=\"^BOOK\"/>" +
			"<Field type=\"ReferenceType\" referenceType=\"JournalArticle\" tag=\"TY  - \" requiredPattern=\"^JOUR\"/>" +
			"</ReferenceTypeMapping><FieldMappingTable><FieldMapping referenceType=\"Unknown\">" +
			"<Field type=\"Title\" tag=\"TI  - \"/><Field type=\"Author\" tag=\"AU  - \"/><Field type=\"Publisher\" tag=\"PB  - \"/>" +
			"<Field type=\"Keywords\" tag=\"KW  - \"/><Field type=\"Periodical\" tag=\"JO  - \"/>" +
			"<Field type=\"LocationElectronic\" tag=\"UR  - \"/><Field type=\"Abstract\" tag=\"AB  - \"/>" +
			"<Field type=\"Doi\" tag=\"DO  - \"><Substitution pattern=\"^https?://doi.org/\" replaceBy=\"\"/></Field>" +
			"</FieldMapping></FieldMappingTable></Mapping><FileImportSettings/>";

		[Fact]
		public async Task RisRecordsBecomeReferences()
		{
			var transformer = FetcherTests.LoadTransformer(RisTransformer);
			Assert.True(transformer.IsValid);

			var ris = "TY  - BOOK\r\nAU  - Herbert, Frank Patrick\r\nTI  - Dune\r\nPB  - Chilton\r\nKW  - desert; ecology\r\nAB  - A desert planet.\r\nUR  - http://example.org/dune\r\nER  - \r\n" +
			          "TY  - JOUR\r\nAU  - Stanisław Lem\r\nTI  - Solaris\r\nJO  - Science Fiction Studies\r\nDO  - https://doi.org/10.1000/xyz\r\nER  - \r\n";
			var property = new FileImportDataExchangeProperty { Content = ris };

			using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
			{
				Assert.Equal(2, await importer.StartAsync(CancellationToken.None));

				var dune = importer.References[0];
				Assert.Same(ReferenceType.Book, dune.ReferenceType);
				Assert.Equal("Dune", dune.Title);
				Assert.Equal("Herbert", dune.Authors.Single().LastName);
				Assert.Equal("Frank", dune.Authors.Single().FirstName);
				Assert.Equal("Patrick", dune.Authors.Single().MiddleName);
				Assert.Equal("Chilton", dune.Publishers.Single().Name);
				Assert.Equal(2, dune.Keywords.Count);
				Assert.Equal("A desert planet.", dune.Abstract.Text);
				Assert.Equal("http://example.org/dune", dune.Locations.Single(location => location.LocationType == LocationType.ElectronicAddress).Address.ToString());

				var solaris = importer.References[1];
				Assert.Same(ReferenceType.JournalArticle, solaris.ReferenceType);
				Assert.Equal("Lem", solaris.Authors.Single().LastName);
				Assert.Equal("Science Fiction Studies", solaris.Periodical.Name);
				Assert.Equal("10.1000/xyz", solaris.Doi);
				Assert.Equal(2, importer.Project.References.Count);

				Assert.Equal(new[] { "Solaris" }, await importer.GetImportFieldValueAsync(ImportFieldType.Title, 1, CancellationToken.None));
			}
		}

		[Fact]
		public void TransformerKeepsItsMappingThroughSaveAndLoad()
		{
			var transformer = FetcherTests.LoadTransformer(RisTransformer);
			var stream = new System.IO.MemoryStream();
			transformer.Save(stream);

			var reloaded = new Transformer();
			reloaded.Load(new System.IO.MemoryStream(stream.ToArray()), "Copy.GarvetroTX");

			Assert.True(reloaded.IsValid);
			Assert.Equal(transformer.Id, reloaded.Id);
			Assert.Equal("^ER  - .*$", reloaded.RecordLayout.RecordDelimiter);
			Assert.Equal(ImportReferenceType.JournalArticle, reloaded.Mapping.ReferenceTypeMapping.FieldList[1].ReferenceTypeId);
			Assert.Equal("^https?://doi.org/", reloaded.Mapping.FieldMappingCollection.DefaultFieldMapping.FieldList.Last().Substitutions.Single().Pattern);
		}
	}
}
