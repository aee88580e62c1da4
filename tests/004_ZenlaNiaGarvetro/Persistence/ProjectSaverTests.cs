using System;
using System.Data;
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
	/// <summary>The link rows that ProjectSaver builds for a save of a local project.</summary>
	public class ProjectSaverTests : IDisposable
	{
		readonly string _path = Path.Combine(Path.GetTempPath(), "Garvetro " + Guid.NewGuid().ToString("N") + ".ctv6");

		public void Dispose()
		{
			SQLiteConnection.ClearAllPools();
			if (File.Exists(_path)) File.Delete(_path);
		}

		async Task<Project> OpenAsync()
		{
			var project = new Project();
			project.PersistenceManager.SetDatabase(DatabaseType.Sqlite, _path);
			await project.PersistenceManager.LoadAsync(null, CancellationToken.None);
			return project;
		}

		string Links(string sql)
		{
			using (var connection = SasSQLiteConnection.CreateAndOpen(_path))
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				return Convert.ToString(command.ExecuteScalar());
			}
		}

		[Fact]
		public async Task KnowledgeItemLinksAreStoredFromTheCategoryAndKeywordSideInOrderAndGoWhenRemoved()
		{
			await SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = _path, ProjectName = "Test" }, CancellationToken.None);
			using (var project = await OpenAsync())
			{
				var reference = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" };
				project.References.Add(reference);
				var ideas = new Category(project, "Ideas");
				project.Categories.Add(ideas);
				var first = new KnowledgeItem(reference) { CoreStatement = "First" };
				var second = new KnowledgeItem(reference) { CoreStatement = "Second" };
				first.Categories.Add(ideas);
				first.Keywords.Add(new Keyword(project, "Time"));
				reference.Quotations.Add(first);
				reference.Quotations.Add(second);
				second.Categories.Add(ideas);
				await project.PersistenceManager.SaveAsync(CancellationToken.None);
			}
			Assert.Equal("First:0 Second:1", Links("SELECT group_concat(CoreStatement || ':' || KnowledgeItemIndex, ' ') FROM (SELECT CoreStatement, KnowledgeItemIndex FROM KnowledgeItemCategory JOIN KnowledgeItem ON ID = KnowledgeItemID ORDER BY KnowledgeItemIndex)"));

			using (var project = await OpenAsync())
			{
				var first = project.AllKnowledgeItems.Single(item => item.CoreStatement == "First");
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
			Assert.Equal("Second:0", Links("SELECT group_concat(CoreStatement || ':' || KnowledgeItemIndex, ' ') FROM KnowledgeItemCategory JOIN KnowledgeItem ON ID = KnowledgeItemID"));
			Assert.Equal("0", Links("SELECT COUNT(*) FROM KnowledgeItemKeyword"));
		}
	}
}
