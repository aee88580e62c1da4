using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests.Persistence
{
	/// <summary>
	/// xUnit runs no two tests of the same collection at the same time.
	/// </summary>
	[Collection(nameof(Engine.SQLiteAlone))]
	public class LegacyProjectTests
	{
		[Fact]
		public async Task ConvertedGarvetro3ProjectOpensWithItsReferencePersonKeywordAttachmentAndCover()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				// A Garvetro 3 project in the schema that AccessToSQLiteConverter writes, its attachment in its GarvetroFiles folder,
				// its reference's cover in its GarvetroCovers folder.
				var legacyFolder = Path.Combine(temp.Root, "legacy");
				Directory.CreateDirectory(Path.Combine(legacyFolder, "GarvetroFiles"));
				File.WriteAllText(Path.Combine(legacyFolder, "GarvetroFiles", "paper.pdf"), "%PDF paper");
				Directory.CreateDirectory(Path.Combine(legacyFolder, "GarvetroCovers"));
				File.WriteAllText(Path.Combine(legacyFolder, "GarvetroCovers", "zauberberg.jpg"), "cover");
				// The rows fill only the columns these assertions read. The location address is
				// relative to the legacy folder.
				var project = await ConvertAsync(temp, legacyFolder, @"
						INSERT INTO Reference (ID, ReferenceType, Title, CoverPath) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000001', 'Book', 'Der Zauberberg', 'zauberberg.jpg');
						INSERT INTO Person (ID, FirstName, LastName) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000002', 'Thomas', 'Mann');
						INSERT INTO ReferenceAuthor VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000001', '6f1c1b52-1d7e-4b8a-9f11-000000000002', 0);
						INSERT INTO Keyword (ID, Name) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000003', 'Novel');
						INSERT INTO ReferenceKeyword VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000001', '6f1c1b52-1d7e-4b8a-9f11-000000000003', 0);
						INSERT INTO Location (ID, ReferenceID, Address, AddressInfo, LocationType) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000004', '6f1c1b52-1d7e-4b8a-9f11-000000000001', 'GarvetroFiles/paper.pdf', 4, 2);");
				var reference = project.References.Single();
				Assert.Equal("Der Zauberberg", reference.Title);
				Assert.Equal(ReferenceType.Book, reference.ReferenceType);
				Assert.Equal("Mann", reference.Authors.Single().LastName);
				Assert.Equal("Novel", reference.Keywords.Single().Name);
				var location = reference.Locations.Single();
				Assert.Equal(LocationType.ElectronicAddress, location.LocationType);
				Assert.Equal(LinkedResourceType.AttachmentFile, location.Address.LinkedResourceType);
				// The attachment must resolve into the new project's attachments folder and still
				// have its content, so the file is copied over.
				Assert.Equal(Path.Combine(project.Addresses.GetFolderPath(GarvetroFolder.Attachments), "paper.pdf"), location.Address.Resolve().LocalPath);
				Assert.Equal("%PDF paper", File.ReadAllText(location.Address.Resolve().LocalPath));
				// The cover is expected in the new project's covers folder.
				Assert.Equal(Path.Combine(project.Addresses.GetFolderPath(GarvetroFolder.Covers), "zauberberg.jpg"), reference.CoverPath.Resolve().LocalPath);
				Assert.Equal("cover", File.ReadAllText(reference.CoverPath.Resolve().LocalPath));
			}
		}

		[Fact]
		public async Task ConvertedGarvetro3ProjectKeepsThePageRangesOfReferencesAndKnowledgeItems()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var project = await ConvertAsync(temp, Path.Combine(temp.Root, "legacy"), @"
					INSERT INTO Reference (ID, ReferenceType, Title, StartPage, EndPage) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000001', 'JournalArticle', 'Article', '101', '120');
					INSERT INTO KnowledgeItem (ID, ReferenceID, KnowledgeItemType, [Text], StartPage, EndPage) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000002', '6f1c1b52-1d7e-4b8a-9f11-000000000001', 0, 'Quote', '50', '51');");
				// StartPage 101 and EndPage 120 become the single range "101-120".
				Assert.Equal("101-120", project.References.Single().PageRange.OriginalString);
				Assert.Equal("50-51", project.AllKnowledgeItems.Single().PageRange.OriginalString);
			}
		}

		[Fact]
		public async Task ConvertedGarvetro3ProjectKeepsItsEntityLinksAndFormattedTexts()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var project = await ConvertAsync(temp, Path.Combine(temp.Root, "legacy"), @"
					INSERT INTO Reference (ID, ReferenceType, Title, AbstractRTF) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000001', 'Book', 'Review', '{\rtf1 A \b bold\b0  review}');
					INSERT INTO Reference (ID, ReferenceType, Title) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000002', 'Book', 'Reviewed');
					INSERT INTO EntityLink (ID, ActiveEntityName, ActiveEntityID, ActiveEntityPages, PassiveEntityName, PassiveEntityID, RelationType)
						VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000003', 'Reference', '6f1c1b52-1d7e-4b8a-9f11-000000000001', '12-14', 'Reference', '6f1c1b52-1d7e-4b8a-9f11-000000000002', 0);");
				var link = project.EntityLinks.Single();
				Assert.Equal("Review", ((Reference)link.Source).Title);
				Assert.Equal("Reviewed", ((Reference)link.Target).Title);
				// ActiveEntity becomes Source, PassiveEntity becomes Target, and ActiveEntityPages
				// becomes SourceData.
				Assert.Equal("12-14", link.SourceData);
				// The RTF abstract is kept character for character.
				Assert.Equal(@"{\rtf1 A \b bold\b0  review}", ((Reference)link.Source).Abstract.TextRtf);
			}
		}

		[Fact]
		public async Task ConvertedGarvetro3ProjectFindsACoverInASubfolderOfItsCoversFolder()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var legacyFolder = Path.Combine(temp.Root, "legacy");
				Directory.CreateDirectory(Path.Combine(legacyFolder, "GarvetroCovers", "Scans"));
				File.WriteAllText(Path.Combine(legacyFolder, "GarvetroCovers", "Scans", "zauberberg.jpg"), "cover");
				var project = await ConvertAsync(temp, legacyFolder, @"
					INSERT INTO Reference (ID, ReferenceType, Title, CoverPath) VALUES ('6f1c1b52-1d7e-4b8a-9f11-000000000001', 'Book', 'Der Zauberberg', 'Scans/zauberberg.jpg');");
				Assert.Equal("cover", File.ReadAllText(project.References.Single().CoverPath.Resolve().LocalPath));
			}
		}

		// A Garvetro 3 project in the schema that AccessToSQLiteConverter writes, holding the rows that sql inserts, converted as the
		// Convert projects dialog converts it, into a folder of the engine's Projects folder, and opened.
		static async Task<Project> ConvertAsync(EngineProject temp, string legacyFolder, string sql)
		{
			Directory.CreateDirectory(legacyFolder);
			var legacy = Path.Combine(legacyFolder, "Old.ctv3");
			// The schema comes from a non-public static method reached by reflection. Renaming it
			// breaks this at run time, not at compile time.
			typeof(Project).Assembly.GetType("ZenlaNia.Garvetro.Persistence.AccessToSQLiteConverter")
				.GetMethod("CreateGarvetro4Db", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { legacy });
			// The rows are inserted only after the schema has been created.
			using (var connection = SasSQLiteConnection.CreateAndOpen(legacy))
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
			var projects = new DirectoryInfo(temp.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Projects));
			var file = temp.Engine.Projects.CreateProjectFolders(projects, "Old", false);
			new DesktopProjectConfiguration(temp.Engine, legacy).SQLiteProjectInfo.ConvertToCurrentVersion(temp.Engine, file, null);
			// Pooled SQLite connections keep file handles open. Clearing them releases the legacy
			// and new files before the project is opened.
			SQLiteConnection.ClearAllPools();
			return await temp.Engine.Projects.OpenAsync(await DesktopProjectConfiguration.OpenAsync(temp.Engine, file));
		}
	}
}
