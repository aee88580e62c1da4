/*
 * Runs imports end to end. A transformer comes from FetcherTests.LoadTransformer, FetcherFactory
 * picks a fetcher from the layout's format, and an Importer maps the fetched records into
 * references and returns how many it made. RIS text, MARC text and xlsx workbooks are covered; the
 * workbooks are written as temporary zip packages and deleted in finally blocks. The shared
 * RisTransformer string is reused, and one test patches it by string replacement to add types and
 * a mapping. Assertions read the importer's References, its Project and the raw field values.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// A text file imported through a transformer's mapping into references of a volatile project.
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
			"<Field type=\"LocationElectronic\" tag=\"UR  - \"/><Field type=\"Abstract\" tag=\"AB  - \"/><Field type=\"PageRange\" tag=\"SP  - \"/>" +
			"<Field type=\"Doi\" tag=\"DO  - \"><Substitution pattern=\"^https?://doi.org/\" replaceBy=\"\"/></Field>" +
			"</FieldMapping></FieldMappingTable></Mapping><FileImportSettings/>";

		[Fact]
		public async Task RisRecordsBecomeReferences()
		{
			var transformer = FetcherTests.LoadTransformer(RisTransformer);
			Assert.True(transformer.IsValid);

			// The text before the first record is no record.
			var ris = "Exported by a catalogue\r\nTY  - BOOK\r\nAU  - Herbert, Frank Patrick\r\nTI  - Dune\r\nPB  - Chilton\r\nKW  - desert; ecology\r\nAB  - A desert planet.\r\nUR  - http://example.org/dune\r\nER  - \r\n" +
			          "TY  - JOUR\r\nAU  - Stanisław Lem\r\nTI  - Solaris\r\nJO  - Science Fiction Studies\r\nSP  - 5-9\r\nDO  - https://doi.org/10.1000/xyz\r\nER  - \r\n";
			// The RIS text is passed as Content, so no file is involved.
			var property = new FileImportDataExchangeProperty { Content = ris };

			using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
			{
				// StartAsync returns the number of references made, here one for each ER-closed
				// record.
				Assert.Equal(2, await importer.StartAsync(CancellationToken.None));

				var dune = importer.References[0];
				Assert.Same(ReferenceType.Book, dune.ReferenceType);
				Assert.Equal("Dune", dune.Title);
				// "Herbert, Frank Patrick" is split at the comma into a last name, then a first
				// name and a middle name taken from the words after it.
				Assert.Equal("Herbert", dune.Authors.Single().LastName);
				Assert.Equal("Frank", dune.Authors.Single().FirstName);
				Assert.Equal("Patrick", dune.Authors.Single().MiddleName);
				Assert.Equal("Chilton", dune.Publishers.Single().Name);
				// The KW value "desert; ecology" yields two keywords, so the value is split at the
				// semicolon.
				Assert.Equal(2, dune.Keywords.Count);
				Assert.Equal("A desert planet.", dune.Abstract.Text);
				// The UR tag, mapped to LocationElectronic, becomes a location whose type is
				// ElectronicAddress.
				Assert.Equal("http://example.org/dune", dune.Locations.Single(location => location.LocationType == LocationType.ElectronicAddress).Address.ToString());

				var solaris = importer.References[1];
				Assert.Same(ReferenceType.JournalArticle, solaris.ReferenceType);
				// "Stanisław Lem" has no comma, yet Lem still becomes the last name.
				Assert.Equal("Lem", solaris.Authors.Single().LastName);
				Assert.Equal("Science Fiction Studies", solaris.Periodical.Name);
				Assert.Equal("10.1000/xyz", solaris.Doi);
				Assert.Equal("5-9", solaris.PageRange.ToString());
				// The imported references live in the importer's own Project, one for each record.
				Assert.Equal(2, importer.Project.References.Count);

				// The index is zero-based and matches References[1], and the raw Title values of
				// that record come back as a sequence.
				Assert.Equal(new[] { "Solaris" }, await importer.GetImportFieldValueAsync(ImportFieldType.Title, 1, CancellationToken.None));
			}
		}

		/// <summary>
		/// The LEGAL record maps to ContributionInLegalCommentary, which has no field mapping of
		/// its own. Only the ContributionInBookEdited mapping carries T2 as ParentReferenceTitle.
		/// The parent title asserted below therefore shows that the type borrowed that mapping
		/// rather than falling back to the Unknown one.
		/// </summary>
		[Fact]
		public async Task AContributionTypeWithoutFieldsTakesTheMappingOfTheContributionInAnEditedBook()
		{
			// The edited-book contribution has two patterns, and Book, listed first, has no mapping of its own.
			var transformer = FetcherTests.LoadTransformer(RisTransformer.Replace("</ReferenceTypeMapping>",
				"<Field type=\"ReferenceType\" referenceType=\"ContributionInBookEdited\" tag=\"TY  - \" requiredPattern=\"^CHAP\"/>" +
				"<Field type=\"ReferenceType\" referenceType=\"ContributionInBookEdited\" tag=\"TY  - \" requiredPattern=\"^SECT\"/>" +
				"<Field type=\"ReferenceType\" referenceType=\"ContributionInLegalCommentary\" tag=\"TY  - \" requiredPattern=\"^LEGAL\"/></ReferenceTypeMapping>")
				.Replace("</FieldMappingTable>", "<FieldMapping referenceType=\"ContributionInBookEdited\"><Field type=\"Title\" tag=\"TI  - \"/>" +
				"<Field type=\"ParentReferenceTitle\" tag=\"T2  - \"/></FieldMapping></FieldMappingTable>"));
			var property = new FileImportDataExchangeProperty { Content = "TY  - LEGAL\r\nTI  - On article 5\r\nT2  - Commentary on the code\r\nER  - \r\n" };

			using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
			{
				Assert.Equal(1, await importer.StartAsync(CancellationToken.None));
				Assert.Equal("Commentary on the code", importer.References[0].ParentReference?.Title);
			}
		}

		[Fact]
		public void TransformerKeepsItsMappingThroughSaveAndLoad()
		{
			var transformer = FetcherTests.LoadTransformer(RisTransformer);
			var stream = new System.IO.MemoryStream();
			transformer.Save(stream);

			var reloaded = new Transformer();
			// The stream is copied with ToArray, which does not depend on the position Save left
			// it at, and the copy is loaded under a different file name.
			reloaded.Load(new System.IO.MemoryStream(stream.ToArray()), "Copy.GarvetroTX");

			Assert.True(reloaded.IsValid);
			// The Id survives the round trip even though the loaded file name differs.
			Assert.Equal(transformer.Id, reloaded.Id);
			Assert.Equal("^ER  - .*$", reloaded.RecordLayout.RecordDelimiter);
			// FieldList[1] is the second ReferenceType field, the ^JOUR one, so both the order and
			// the type survive saving.
			Assert.Equal(ImportReferenceType.JournalArticle, reloaded.Mapping.ReferenceTypeMapping.FieldList[1].ReferenceTypeId);
			// DefaultFieldMapping is the Unknown mapping; its last field is Doi, which still
			// carries its substitution pattern.
			Assert.Equal("^https?://doi.org/", reloaded.Mapping.FieldMappingCollection.DefaultFieldMapping.FieldList.Last().Substitutions.Single().Pattern);
		}

		[Fact]
		public async Task MarcSubfieldsRolesAndControlFieldDecideFieldsAndType()
		{
			// A tag is three digits and a space, subfields start at $, and tagAddition "a" selects
			// subfield $a. Title therefore takes "Dune" and ignores $bnovel. The role pattern
			// "editor|hrsg" is matched against the person's role.
			var transformer = FetcherTests.LoadTransformer(
				"<RecordLayout><Format>Usmarc</Format><Encoding>65001</Encoding><RecordTagLayout>^\\d\\d\\d </RecordTagLayout>" +
				"<RecordDelimiter>^$</RecordDelimiter><SubfieldDelimiter>\\$</SubfieldDelimiter></RecordLayout>" +
				"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Book\"/><FieldMappingTable><FieldMapping referenceType=\"Book\">" +
				"<Field type=\"Title\" tag=\"245\" tagAddition=\"a\"/><Field type=\"Author\" tag=\"100\" tagAddition=\"a\"/><Field type=\"Author\" tag=\"700\" tagAddition=\"a\"/>" +
				"</FieldMapping></FieldMappingTable><PersonRoleMappings><PersonRoleMapping type=\"Editor\" pattern=\"editor|hrsg\"/></PersonRoleMappings></Mapping><FileImportSettings/>");
			var marc = "007 aj canzn\r\n100 1 $aHerbert, Frank$eauthor\r\n245 10$aDune$bnovel\r\n700 1 $aLem, Stanisław$eeditor\r\n";

			using(var importer = new Importer(new FetcherFactory().Create(transformer, new FileImportDataExchangeProperty { Content = marc }), null))
			{
				Assert.Equal(1, await importer.StartAsync(CancellationToken.None));
				var reference = importer.References.Single();

				// The default type is Book, but the 007 control field line makes the reference a
				// Map.
				Assert.Same(ReferenceType.Map, reference.ReferenceType);
				Assert.Equal("Dune", reference.Title);
				Assert.Equal("Herbert", reference.Authors.Single().LastName);
				// Lem comes from a 700 field mapped as Author, but the $eeditor role matches the
				// pattern, so he is filed as an editor. Herbert's $eauthor matches nothing and he
				// stays an author.
				Assert.Equal("Lem", reference.Editors.Single().LastName);
			}
		}

		// A person of the book that holds a contribution keeps to the book when a role pattern names its role.
		[Fact]
		public async Task ParentReferencePersonWithRoleStaysWithTheParent()
		{
			var transformer = FetcherTests.LoadTransformer(
				"<RecordLayout><Format>Usmarc</Format><Encoding>65001</Encoding><RecordTagLayout>^\\d\\d\\d </RecordTagLayout>" +
				"<RecordDelimiter>^$</RecordDelimiter><SubfieldDelimiter>\\$</SubfieldDelimiter></RecordLayout>" +
				"<Mapping><ReferenceTypeMapping defaultReferenceType=\"ContributionInBookEdited\"/><FieldMappingTable><FieldMapping referenceType=\"ContributionInBookEdited\">" +
				"<Field type=\"Title\" tag=\"245\" tagAddition=\"a\"/><Field type=\"ParentReferenceTitle\" tag=\"773\" tagAddition=\"t\"/>" +
				"<Field type=\"ParentReferenceAuthor\" tag=\"772\" tagAddition=\"a\"/>" +
				"</FieldMapping></FieldMappingTable><PersonRoleMappings><PersonRoleMapping type=\"Editor\" pattern=\"editor\"/></PersonRoleMappings></Mapping><FileImportSettings/>");
			// 773 $t gives the parent's title and both 772 lines give parent persons. Only Lem
			// carries a role that matches the editor pattern.
			var marc = "245 10$aThe sandworm\r\n773 0 $tDesert essays\r\n772 1 $aLem, Stanisław$eeditor\r\n772 1 $aHerbert, Frank\r\n";

			using(var importer = new Importer(new FetcherFactory().Create(transformer, new FileImportDataExchangeProperty { Content = marc }), null))
			{
				Assert.Equal(1, await importer.StartAsync(CancellationToken.None));
				var contribution = importer.References.Single();

				// The role match makes Lem an editor of the parent book, not of the contribution.
				// Herbert, with no role, stays a parent author.
				Assert.Empty(contribution.Editors);
				Assert.Equal("Desert essays", contribution.ParentReference.Title);
				Assert.Equal("Lem", contribution.ParentReference.Editors.Single().LastName);
				Assert.Equal("Herbert", contribution.ParentReference.Authors.Single().LastName);
			}
		}

		[Fact]
		public async Task ExcelSheetRowsBecomeReferencesWithoutExcel()
		{
			var transformer = FetcherTests.LoadTransformer(
				"<RecordLayout><Format>Excel</Format><RecordTagLayout>^£\\d+:</RecordTagLayout></RecordLayout>" +
				"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Book\"/><FieldMappingTable><FieldMapping referenceType=\"Book\">" +
				"<Field type=\"Title\" tag=\"£0:\"/><Field type=\"Author\" tag=\"£1:\"/></FieldMapping></FieldMappingTable></Mapping>" +
				"<FileImportSettings><FirstLineIsHeader>true</FirstLineIsHeader></FileImportSettings>");
			// The workbook is built by hand as an xlsx zip package. The sheet Notes is empty, and
			// Books is the second sheet, reached through rId2 and its relationship target.
			var workbook = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".xlsx");
			using(var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(System.IO.File.Create(workbook)))
			{
				// Writes one package part as UTF-8 XML under the given entry name.
				void Add(string name, string xml)
				{
					zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(name));
					var bytes = System.Text.Encoding.UTF8.GetBytes(xml);
					zip.Write(bytes, 0, bytes.Length);
				}
				Add("xl/workbook.xml", "<workbook xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Notes\" r:id=\"rId1\"/><sheet name=\"Books\" r:id=\"rId2\"/></sheets></workbook>");
				Add("xl/_rels/workbook.xml.rels", "<Relationships><Relationship Id=\"rId1\" Target=\"worksheets/sheet1.xml\"/><Relationship Id=\"rId2\" Target=\"worksheets/sheet2.xml\"/></Relationships>");
				Add("xl/sharedStrings.xml", "<sst><si><t>Title</t></si><si><t>Author</t></si><si><t>Dune</t></si><si><t>Herbert, Frank</t></si></sst>");
				Add("xl/worksheets/sheet1.xml", "<worksheet><sheetData/></worksheet>");
				// Cells with t="s" hold indexes into the shared strings, counted from zero. With
				// the header row dropped, row 2 gives £0:Dune from index 2 and £1:Herbert, Frank
				// from index 3.
				Add("xl/worksheets/sheet2.xml", "<worksheet><sheetData><row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\" t=\"s\"><v>1</v></c></row>" +
					"<row r=\"2\"><c r=\"A2\" t=\"s\"><v>2</v></c><c r=\"B2\" t=\"s\"><v>3</v></c></row></sheetData></worksheet>");
			}
			try
			{
				// Args names the sheet to read; picking Books over the empty Notes sheet yields
				// the one reference.
				var property = new FileImportDataExchangeProperty { FileName = workbook, Args = new object[] { "Books" } };
				using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
				{
					Assert.Equal(1, await importer.StartAsync(CancellationToken.None));
					Assert.Equal("Dune", importer.References[0].Title);
					Assert.Equal("Herbert", importer.References[0].Authors.Single().LastName);
				}
			}
			finally
			{
				System.IO.File.Delete(workbook);
			}
		}

		/// <summary>
		/// Writes a one-sheet workbook whose Books sheet holds the given row XML. When
		/// sharedStrings is null no shared-strings part is written. The returned temp path is left
		/// to the caller to delete.
		/// </summary>
		internal static string Workbook(string sheet, string sharedStrings)
		{
			var workbook = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".xlsx");
			using(var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(System.IO.File.Create(workbook)))
			{
				void Add(string name, string xml)
				{
					zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(name));
					var bytes = System.Text.Encoding.UTF8.GetBytes(xml);
					zip.Write(bytes, 0, bytes.Length);
				}
				Add("xl/workbook.xml", "<workbook xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Books\" r:id=\"rId1\"/></sheets></workbook>");
				Add("xl/_rels/workbook.xml.rels", "<Relationships><Relationship Id=\"rId1\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
				if(sharedStrings != null) Add("xl/sharedStrings.xml", sharedStrings);
				Add("xl/worksheets/sheet1.xml", "<worksheet><sheetData>" + sheet + "</sheetData></worksheet>");
			}
			return workbook;
		}

		[Fact]
		public async Task AnExcelImportOfAWorkbookThatIsGoneFailsInsteadOfImportingNothing()
		{
			var transformer = FetcherTests.LoadTransformer("<RecordLayout><Format>Excel</Format></RecordLayout><FileImportSettings><FirstLineIsHeader>true</FirstLineIsHeader></FileImportSettings>");
			// The path is a fresh temp name that does not exist, and the import must throw rather
			// than return zero.
			var property = new FileImportDataExchangeProperty { FileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".xlsx"), Args = new object[] { "Books" } };
			using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
				await Assert.ThrowsAsync<System.IO.FileNotFoundException>(() => importer.StartAsync(CancellationToken.None));
		}

		/// <summary>
		/// The empty FileImportSettings leaves FirstLineIsHeader unset, so row 1 is data. The
		/// finally block deletes the workbook even when an assertion fails.
		/// </summary>
		static async Task<Reference> ImportSingleExcelRow(string workbook, string fields)
		{
			var transformer = FetcherTests.LoadTransformer(
				"<RecordLayout><Format>Excel</Format><RecordTagLayout>^£\\d+:</RecordTagLayout></RecordLayout>" +
				"<Mapping><ReferenceTypeMapping defaultReferenceType=\"Book\"/><FieldMappingTable><FieldMapping referenceType=\"Book\">" + fields +
				"</FieldMapping></FieldMappingTable></Mapping><FileImportSettings/>");
			try
			{
				var property = new FileImportDataExchangeProperty { FileName = workbook, Args = new object[] { "Books" } };
				using(var importer = new Importer(new FetcherFactory().Create(transformer, property), null))
				{
					Assert.Equal(1, await importer.StartAsync(CancellationToken.None));
					return importer.References[0];
				}
			}
			finally
			{
				System.IO.File.Delete(workbook);
			}
		}

		// A title in two formatted runs is one shared string, and a formula cell gives its computed value.
		[Fact]
		public async Task ExcelRichTextStringsAndFormulaResultsAreImported()
		{
			// Column C maps to £2, and the formula cell's cached value 1965 becomes the Year. The
			// two runs "Du" and "ne" of shared string 0 are joined into "Dune".
			var reference = await ImportSingleExcelRow(Workbook(
				"<row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\" t=\"s\"><v>1</v></c><c r=\"C1\"><f>1900+65</f><v>1965</v></c></row>",
				"<sst><si><r><t>Du</t></r><r><rPr><b/></rPr><t>ne</t></r></si><si><t>Herbert, Frank</t></si></sst>"),
				"<Field type=\"Title\" tag=\"£0:\"/><Field type=\"Author\" tag=\"£1:\"/><Field type=\"Year\" tag=\"£2:\"/>");

			Assert.Equal("Dune", reference.Title);
			Assert.Equal("Herbert", reference.Authors.Single().LastName);
			Assert.Equal("1965", reference.Year);
		}

		// A sheet of numbers only has no shared strings; its cells keep their columns past Z and after an empty column A.
		[Fact]
		public async Task ExcelSheetOfNumbersKeepsItsColumns()
		{
			// Columns count from zero, A=0 through Z=25, so B1 is £1 and becomes the Title, and
			// AA1 is £26 and becomes the Year. Column A has no cell, yet no later index shifts.
			var reference = await ImportSingleExcelRow(Workbook(
				"<row r=\"1\"><c r=\"B1\"><v>1984</v></c><c r=\"AA1\"><v>1949</v></c></row>", null),
				"<Field type=\"Title\" tag=\"£1:\"/><Field type=\"Year\" tag=\"£26:\"/>");

			Assert.Equal("1984", reference.Title);
			Assert.Equal("1949", reference.Year);
		}
	}
}
