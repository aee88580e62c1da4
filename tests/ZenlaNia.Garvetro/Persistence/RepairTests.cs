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
			// The name differs from the saved one only in case, so the repair has to match names
			// without regard to case.
			Sql($"INSERT INTO Keyword (ID, Name, Notes) VALUES ('{duplicateId}', 'novel', 'second copy')");
			// The reference now links to both keywords; after the merge it must hold one link.
			Sql($"INSERT INTO ReferenceKeyword (ReferenceID, KeywordID, [Index]) VALUES ('{referenceId}', '{duplicateId}', 1)");
			// A PersonID that matches no Person row.
			Sql($"INSERT INTO ReferenceAuthor (ReferenceID, PersonID, [Index]) VALUES ('{referenceId}', '{Guid.NewGuid()}', 1)");

			var result = await DatabaseTool.RepairDataInconsistencyAsync(_path, CancellationToken.None);
			Assert.True(result.InconsistenciesFound);
			// The log is checked for the repair step's key.
			Assert.Contains("RepairIntegrity_ReferenceAuthor_PersonOrphaned", result.Log);

			using (var project = await OpenAsync())
			{
				var keyword = project.Keywords.Single();
				// The kept keyword has the saved name, yet the notes of the merged row: a field
				// empty on one side is filled from the other.
				Assert.Equal("Novel", keyword.Name);
				Assert.Equal("second copy", keyword.Notes);
				var reference = project.References.Single();
				Assert.Same(keyword, reference.Keywords.Single());
				Assert.Equal("Mann", reference.Authors.Single().LastName);
			}

			// A second run finds nothing, so the first left no inconsistency behind.
			Assert.False((await DatabaseTool.RepairDataInconsistencyAsync(_path, CancellationToken.None)).InconsistenciesFound);
		}

		/// <summary>An ID as the program stores it: the GUID's bytes as a blob literal.</summary>
		static string Blob(Guid id) => "X'" + BitConverter.ToString(id.ToByteArray()).Replace("-", "") + "'";

		[Fact]
		public async Task RepairMergesDuplicatePeriodicalIntoTheOneWithAbbreviationKeepingReferenceAndNotes()
		{
			await CreateAsync();
			using (var project = await OpenAsync())
			{
				var reference = new Reference(project, ReferenceType.JournalArticle) { Title = "Double helix" };
				project.References.Add(reference);
				reference.Periodical = new Periodical(project, "Nature") { Notes = "first copy" };
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}

			// Planted: a second periodical of the same name, read after the first; only it has an
			// abbreviation, so it is the one that stays.
			var winnerId = Guid.NewGuid();
			// No notes, unlike the first copy: the asserts show the notes move to the row that
			// stays.
			Sql($"INSERT INTO Periodical (ID, Name, StandardAbbreviation) VALUES ({Blob(winnerId)}, 'nature', 'Nat.')");

			await DatabaseTool.RepairDataInconsistencyAsync(_path, CancellationToken.None);

			using (var project = await OpenAsync())
			{
				var periodical = project.Periodicals.Single();
				// The planted ID survives, and the reference is moved over to it.
				Assert.Equal(winnerId, periodical.Id);
				Assert.Equal("first copy", periodical.Notes);
				Assert.Same(periodical, project.References.Single().Periodical);
			}
		}

		[Fact]
		public async Task RepairKeepsTranslatorOfMergedDuplicatePerson()
		{
			await CreateAsync();
			Guid referenceId;
			using (var project = await OpenAsync())
			{
				var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
				project.References.Add(reference);
				reference.Authors.Add(new Person(project, "Mann", "Thomas"));
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
				referenceId = reference.Id;
			}

			// Planted: a second person of the same name who translated the reference.
			var duplicateId = Guid.NewGuid();
			Sql($"INSERT INTO Person (ID, LastName, FirstName) VALUES ({Blob(duplicateId)}, 'mann', 'thomas')");
			// Only the duplicate translated the reference; after the merge one person holds both
			// the author and the translator link.
			Sql($"INSERT INTO ReferenceTranslator (ReferenceID, PersonID, [Index]) VALUES ({Blob(referenceId)}, {Blob(duplicateId)}, 0)");

			await DatabaseTool.RepairDataInconsistencyAsync(_path, CancellationToken.None);

			using (var project = await OpenAsync())
			{
				var person = project.Persons.Single();
				var reference = project.References.Single();
				Assert.Same(person, reference.Authors.Single());
				Assert.Same(person, reference.Translators.Single());
			}
		}

		[Fact]
		public async Task RepairMergesDuplicateGroupWithNotes()
		{
			await CreateAsync();
			using (var project = await OpenAsync())
			{
				var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
				project.References.Add(reference);
				reference.Groups.Add(new Group(project, "Novels"));
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}

			// Same name up to case, with notes the saved group lacks.
			Sql($"INSERT INTO [Group] (ID, Name, Notes) VALUES ({Blob(Guid.NewGuid())}, 'novels', 'second copy')");

			await DatabaseTool.RepairDataInconsistencyAsync(_path, CancellationToken.None);

			using (var project = await OpenAsync())
			{
				var group = project.Groups.Single();
				Assert.Equal("Novels", group.Name);
				Assert.Equal("second copy", group.Notes);
				Assert.Same(group, project.References.Single().Groups.Single());
			}
		}
	}
}
