using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;

namespace Garvetro.Tests.Persistence
{
	/// <summary>What a save of a local project through ProjectSaver writes (link rows, formatted texts, tasks, entity links, import groups); copying a local project.</summary>
	public class ProjectSaverTests : LocalProjectFile
	{
		[Fact]
		public async Task KnowledgeItemLinksAreStoredFromTheCategoryAndKeywordSideInOrderAndGoWhenRemoved()
		{
			await CreateAsync();
			using (var project = await OpenAsync())
			{
				var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
				project.References.Add(reference);
				var ideas = new Category(project, "Ideas");
				project.Categories.Add(ideas);
				var first = new KnowledgeItem(reference) { CoreStatement = "First", TextRtf = @"{\rtf1 {\b Time} stands still.}" };
				var second = new KnowledgeItem(reference) { CoreStatement = "Second" };
				first.Categories.Add(ideas);
				first.Keywords.Add(new Keyword(project, "Time"));
				reference.Quotations.Add(first);
				// The second item gets its category after it joins the quotations, the first
				// before, so both orders are saved.
				reference.Quotations.Add(second);
				second.Categories.Add(ideas);
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}
			// KnowledgeItemIndex is the item's place in the category's list: First:0 Second:1. The
			// inner ORDER BY fixes the order group_concat sees.
			Assert.Equal("First:0 Second:1", Sql("SELECT group_concat(CoreStatement || ':' || KnowledgeItemIndex, ' ') FROM (SELECT CoreStatement, KnowledgeItemIndex FROM KnowledgeItemCategory JOIN KnowledgeItem ON ID = KnowledgeItemID ORDER BY KnowledgeItemIndex)"));

			using (var project = await OpenAsync())
			{
				var first = project.AllKnowledgeItems.Single(item => item.CoreStatement == "First");
				// The RTF text must come back exactly as written, braces and control words
				// included.
				Assert.Equal(@"{\rtf1 {\b Time} stands still.}", first.TextRtf);
				Assert.Equal("Ideas", first.Categories.Single().Name);
				Assert.Equal("Time", first.Keywords.Single().Name);
				first.Categories.Clear();
				first.Keywords.Clear();
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}

			using (var project = await OpenAsync())
			{
				Assert.Empty(project.AllKnowledgeItems.Single(item => item.CoreStatement == "First").Categories);
				Assert.Empty(project.AllKnowledgeItems.Single(item => item.CoreStatement == "First").Keywords);
				Assert.Equal("Ideas", project.AllKnowledgeItems.Single(item => item.CoreStatement == "Second").Categories.Single().Name);
			}
			// With First gone, Second moves from index 1 to 0: the indexes stay without gaps from
			// zero.
			Assert.Equal("Second:0", Sql("SELECT group_concat(CoreStatement || ':' || KnowledgeItemIndex, ' ') FROM KnowledgeItemCategory JOIN KnowledgeItem ON ID = KnowledgeItemID"));
			// Clearing the keywords must delete the link rows in the file, not only the links in
			// memory.
			Assert.Equal("0", Sql("SELECT COUNT(*) FROM KnowledgeItemKeyword"));
		}

		[Fact]
		public async Task CopyOfLocalProjectWithNewIdsKeepsContentAndLinksUnderOtherIds()
		{
			// The copy lies outside the fixture's file, so it needs its own cleanup below.
			var copyPath = Path.Combine(Path.GetTempPath(), "Garvetro " + Guid.NewGuid().ToString("N") + ".ctv6");
			try
			{
				await CreateAsync();
				Guid referenceId;
				using (var project = await OpenAsync())
				{
					var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
					project.References.Add(reference);
					reference.Authors.Add(new Person(project, "Mann", "Thomas"));
					reference.Keywords.Add(new Keyword(project, "Novel"));
					var ideas = new Category(project, "Ideas");
					project.Categories.Add(ideas);
					reference.Categories.Add(ideas);
					await project.PersistenceManager.SaveAsync(CancellationToken.None);
					referenceId = reference.Id;
				}

				// With CreateNewIds every ID is replaced; the asserts below show the link rows are
				// carried over to the new IDs.
				await new ProjectCopyHelper(_path, copyPath, null, null, ProjectCopyDirection.SqliteToSqlite) { CreateNewIds = true }.RunAsync(null, CancellationToken.None);

				using (var copy = await LocalProject.OpenAsync(copyPath))
				{
					var reference = copy.References.Single();
					Assert.NotEqual(referenceId, reference.Id);
					Assert.Equal("Der Zauberberg", reference.Title);
					Assert.Equal("Mann", reference.Authors.Single().LastName);
					Assert.Equal("Novel", reference.Keywords.Single().Name);
					// Same, not Equal: the category link resolves to the one category object of
					// the copy, not a second one.
					Assert.Same(copy.Categories.Single(), reference.Categories.Single());
				}
			}
			finally
			{
				// Pooled SQLite connections can keep the copy open; without clearing them the
				// delete can fail.
				SQLiteConnection.ClearAllPools();
				if (File.Exists(copyPath)) File.Delete(copyPath);
			}
		}

		[Fact]
		public async Task AbstractTaskEntityLinkAndImportGroupOfReferenceAreSavedAndReopened()
		{
			await CreateAsync();
			using (var project = await OpenAsync())
			{
				var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
				project.References.Add(reference);
				reference.Abstract.Text = "A sanatorium in the mountains.";
				reference.Tasks.Add(new TaskItem(reference, "Read again") { DueDate = new DateTime(2027, 3, 1), Importance = TaskImportance.High });
				// A link from a reference to its own task; after reopening, Source and Target must
				// be the loaded objects themselves.
				project.EntityLinks.Add(new EntityLink(project) { Source = reference, Target = reference.Tasks.Single(), Indication = "ReadingTask" });
				var importGroup = new ImportGroup(project, ImportGroupType.Custom);
				importGroup.References.Add(reference);
				project.ImportGroups.Add(importGroup);
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}

			using (var project = await OpenAsync())
			{
				var reference = project.References.Single();
				Assert.Equal("A sanatorium in the mountains.", reference.Abstract.Text);
				var task = reference.Tasks.Single();
				Assert.Equal("Read again", task.Name);
				Assert.Equal(new DateTime(2027, 3, 1), task.DueDate);
				Assert.Equal(TaskImportance.High, task.Importance);
				Assert.Same(reference, project.ImportGroups.Single().References.Single());
				var link = project.EntityLinks.Single();
				Assert.Equal("ReadingTask", link.Indication);
				Assert.Same(reference, link.Source);
				Assert.Same(task, link.Target);
			}
		}
	}
}
