using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;

namespace Garvetro.Tests.Persistence
{
	/// <summary>DatabaseTool's data repair on a local project file that the program created and saved.</summary>
	public class RepairTests : LocalProjectFile
	{
		[Fact]
		public async Task RepairMergesDuplicateKeywordAndDropsOrphanedAuthorLinkThenFindsNothing()
		{
			await CreateAsync();
			Guid referenceId;
			using (var project = await OpenAsync())
			{
				var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
				project.References.Add(reference);
				reference.Authors.Add(new Person(project, "Mann", "Thomas"));
				reference.Keywords.Add(new Keyword(project, "Novel"));
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
				referenceId = reference.Id;
			}

			// Planted: a second keyword of the same name, used by the reference too, and an author
			// link to a person that does not exist.
			var duplicateId = Guid.NewGuid();
			Sql($"INSERT INTO Keyword (ID, Name, Notes) VALUES ('{duplicateId}', 'novel', 'second copy')");
			Sql($"INSERT INTO ReferenceKeyword (ReferenceID, KeywordID, [Index]) VALUES ('{referenceId}', '{duplicateId}', 1)");
			Sql($"INSERT INTO ReferenceAuthor (ReferenceID, PersonID, [Index]) VALUES ('{referenceId}', '{Guid.NewGuid()}', 1)");

			var result = await DatabaseTool.RepairDataInconsistencyAsync(_path, CancellationToken.None);
			Assert.True(result.InconsistenciesFound);
			Assert.Contains("RepairIntegrity_ReferenceAuthor_PersonOrphaned", result.Log);

			using (var project = await OpenAsync())
			{
				var keyword = project.Keywords.Single();
				Assert.Equal("Novel", keyword.Name);
				Assert.Equal("second copy", keyword.Notes);
				var reference = project.References.Single();
				Assert.Same(keyword, reference.Keywords.Single());
				Assert.Equal("Mann", reference.Authors.Single().LastName);
			}

			Assert.False((await DatabaseTool.RepairDataInconsistencyAsync(_path, CancellationToken.None)).InconsistenciesFound);
		}
	}
}
