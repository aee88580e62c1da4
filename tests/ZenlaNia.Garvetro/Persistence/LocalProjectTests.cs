using System;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;

namespace Garvetro.Tests.Persistence
{
	/// <summary>A local (SQLite) project: create, fill, save, close, reopen; the rules the save rests on.</summary>
	public class LocalProjectTests : LocalProjectFile
	{
		/// <summary>
		/// Creates the file and saves the book once, which makes change set 1.
		/// </summary>
		async Task<Project> CreateWithBookAsync()
		{
			await CreateAsync();
			var project = await OpenAsync();
			var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", Date = "1924", PageRange = PageRange.Empty.Update("12-15") };
			project.References.Add(reference);
			reference.Authors.Add(new Person(project, "Mann", "Thomas"));
			reference.Keywords.Add(new Keyword(project, "Novel"));
			// A location with a local file path and a null second address part.
			reference.Locations.Add(new Location(reference, LocationType.ElectronicAddress, @"C:\Books\Zauberberg.pdf", null));
			await project.PersistenceManager.SaveAsync(CancellationToken.None);
			return project;
		}

		[Fact]
		public async Task CreatedProjectKeepsReferenceWithPersonAndKeywordAcrossCloseAndReopen()
		{
			using (var project = await CreateWithBookAsync())
			{
				Assert.False(project.IsDirty);
				Assert.Equal(1, project.PersistenceManager.Changeset);
			}

			using (var project = await OpenAsync())
			{
				var reference = project.References.Single();
				Assert.Equal("Der Zauberberg", reference.Title);
				Assert.Equal(ReferenceType.Book, reference.ReferenceType);
				Assert.Equal("12-15", reference.PageRange.OriginalString);
				Assert.Equal("Thomas", reference.Authors.Single().FirstName);
				Assert.Same(project.Persons.Single(), reference.Authors.Single());
				Assert.Same(project.Keywords.FindKey("novel"), reference.Keywords.Single());
				Assert.Equal(@"C:\Books\Zauberberg.pdf", reference.Locations.Single().Address.ToString());
				Assert.False(project.IsDirty);

				// A change and a removal are written as the next change set.
				reference.Title = "The Magic Mountain";
				var keyword = reference.Keywords.Single();
				reference.Keywords.Remove(keyword);
				// The keyword is removed from the reference and from the project. The
				// ReferenceKeyword count checked at the end must then be 0.
				project.Keywords.Remove(keyword);
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}

			using (var project = await OpenAsync())
			{
				Assert.Equal("The Magic Mountain", project.References.Single().Title);
				Assert.Empty(project.Keywords);
				Assert.Empty(project.References.Single().Keywords);
				Assert.Equal(2, project.PersistenceManager.Changeset);
			}
			// This runs after the project is disposed.
			Assert.Equal("0", Sql("SELECT COUNT(*) FROM ReferenceKeyword"));
		}

		[Fact]
		public async Task EngineReopensAClosedProjectWithItsSettings()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var project = temp.Project;
				var path = project.DesktopProjectConfiguration.SQLiteProjectInfo.FilePath;
				project.References.Add(new Reference(project) { Title = "Der Zauberberg" });
				project.ProjectSettings.ColorSchemeIdentifier = ZenlaNia.Drawing.ColorSchemeIdentifier.Blue;
				// The project settings are saved on their own, apart from the project's save.
				await project.ProjectSettings.SaveAsync();
				await project.SaveAsync();
				project.Close();
				Assert.Empty(temp.Engine.Projects);

				project = await temp.Engine.Projects.OpenAsync(await DesktopProjectConfiguration.OpenAsync(temp.Engine, path));
				Assert.Equal("Der Zauberberg", project.References.Single().Title);
				Assert.True(project.ProjectSettings.IsUtc);
				Assert.Equal(ZenlaNia.Drawing.ColorSchemeIdentifier.Blue, project.ProjectSettings.ColorSchemeIdentifier);
				Assert.False(project.IsDirty);
			}
		}

		[Fact]
		public async Task CategoryHierarchyAndItsOrderSurviveReopening()
		{
			using (var project = await CreateWithBookAsync())
			{
				var history = new Category(project, "History");
				var literature = new Category(project, "Literature");
				project.Categories.Add(history);
				project.Categories.Add(literature);
				var novels = new Category(project, "Novels");
				literature.Categories.Add(novels);
				project.References.Single().Categories.Add(novels);
				await project.PersistenceManager.SaveAsync(CancellationToken.None);

				// A removed category leaves the hierarchy; a new one goes to its end.
				project.Categories.Remove(history);
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
				project.Categories.Add(new Category(project, "Art"));
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}

			using (var project = await OpenAsync())
			{
				// The removed "History" is gone, and "Art", added later, comes after "Literature".
				Assert.Equal(new[] { "Literature", "Art" }, project.Categories.Select(category => category.Name));
				var novels = project.Categories[0].Categories.Single();
				Assert.Equal("Novels", novels.Name);
				Assert.Same(novels, project.References.Single().Categories.Single());
			}
		}

		[Fact]
		public async Task SaveAfterAnotherWriterFailsWithChangesetMismatchAndWritesNothing()
		{
			(await CreateWithBookAsync()).Dispose();
			using (var first = await OpenAsync())
			using (var second = await OpenAsync())
			{
				first.References.Single().Title = "First";
				await first.PersistenceManager.SaveAsync(CancellationToken.None);

				second.References.Add(new Reference(second, ReferenceType.Book) { Title = "Second" });
				// The first project saved change set 2 after the second one was opened, so the
				// second save must fail. Its changes stay pending.
				await Assert.ThrowsAsync<ChangesetMismatchException>(() => second.PersistenceManager.SaveAsync(CancellationToken.None));
				Assert.True(second.IsDirty);
			}
			// Only the first book exists: the failed save wrote no row.
			Assert.Equal("1", Sql("SELECT COUNT(*) FROM Reference"));
		}

		[Fact]
		public async Task SaveIntoLockedFileFailsAndKeepsTheChangesForLater()
		{
			(await CreateWithBookAsync()).Dispose();
			// Default Timeout is in seconds, so the save gives up on the lock after 1 second.
			using (var project = await OpenAsync("Data Source=" + _path + ";Default Timeout=1"))
			{
				project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Waiting" });

				using (var locker = SasSQLiteConnection.CreateAndOpen(_path))
				using (var command = locker.CreateCommand())
				{
					// Another connection holds an exclusive lock until the ROLLBACK, which must
					// run before the retry.
					command.CommandText = "BEGIN EXCLUSIVE";
					command.ExecuteNonQuery();
					await Assert.ThrowsAnyAsync<SQLiteException>(() => project.PersistenceManager.SaveAsync(CancellationToken.None));
					command.CommandText = "ROLLBACK";
					command.ExecuteNonQuery();
				}

				Assert.True(project.IsDirty);
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
				Assert.False(project.IsDirty);
			}
			// The retried save wrote the "Waiting" reference, so there are 2 rows.
			Assert.Equal("2", Sql("SELECT COUNT(*) FROM Reference"));
		}

		[Fact]
		public async Task UnusedKeywordsAreTheOnesNoReferenceOrKnowledgeItemUses()
		{
			using (var project = await CreateWithBookAsync())
			{
				project.Keywords.Add(new Keyword(project, "Unused"));
				await project.PersistenceManager.SaveAsync(CancellationToken.None);

				// "Novel" is used by the book, so only "Unused" is listed. "Mann" is the book's
				// author, so no person is unused.
				var unused = DbQuery.GetUnusedKeywords(project);
				Assert.Equal("Unused", unused.Single().Name);
				Assert.Empty(DbQuery.GetUnusedPersons(project));
			}
		}
	}
}
