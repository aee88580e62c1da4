using System;
using System.Linq;
using System.Threading;
using Breeze.ContextProvider;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;

namespace Garvetro.Tests.Persistence
{
	/// <summary>The rules of a cloud sync that takes over another user's changes (DesktopCloudMultiUserManager): the user's own unsaved changes win.</summary>
	public class MultiUserSyncTests
	{
		static JObject Entity<T>(Guid id, object values)
		{
			var json = JObject.FromObject(values);
			json.AddFirst(new JProperty("Id", id.ToString()));
			json.AddFirst(new JProperty("$type", typeof(T).AssemblyQualifiedName));
			return json;
		}

		static JObject Category(Guid id, string name, int index, Guid? parentId = null)
		{
			var json = Entity<Category>(id, new { Name = name, Index = index });
			if (parentId != null) json["ParentCategory"] = parentId.Value.ToString();
			return json;
		}

		static void Sync(Project project, JArray inserted = null, JArray updated = null, string actions = null)
		{
			var diff = new JObject { ["changeset"] = 7, ["inserted"] = inserted ?? new JArray(), ["updated"] = updated ?? new JArray(), ["deleted"] = new JArray() };
			if (actions != null) diff["multiUserSpecialActions"] = actions;
			new DesktopCloudMultiUserManager(project).ExecuteAsync(diff, CancellationToken.None).Wait();
			Assert.Equal(7, project.PersistenceManager.Changeset);
		}

		static KnowledgeItem NewKnowledgeItem(Reference reference, string text)
		{
			var knowledgeItem = new KnowledgeItem(reference) { CoreStatement = text };
			reference.Quotations.Add(knowledgeItem);
			return knowledgeItem;
		}

		[Fact]
		public void LocalDeletionsAndAdditionsSurviveTheOtherUsersHierarchy()
		{
			using (var project = new Project())
			{
				var a = project.Categories.Add("A");
				var a1 = a.Categories.Add("A1");
				var b = project.Categories.Add("B");
				var c = project.Categories.Add("C");
				project.PersistenceManager.AcceptChanges();

				// Here: C deleted, N added under A1 and d at the top (not saved yet).
				project.Categories.Remove(c);
				var n = a1.Categories.Add("N");
				var localD = project.Categories.Add("d");

				// The other user: A1 deleted, B renamed, a subcategory added under C, a new top-level category D.
				Guid c1 = Guid.NewGuid(), d = Guid.NewGuid();
				Sync(project, new JArray(Category(a.Id, "A", 0), Category(b.Id, "Bee", 1), Category(c.Id, "C", 2), Category(c1, "C1", 0, c.Id), Category(d, "D", 3)), actions: "RefreshCategoriesHierarchy");

				Assert.Equal("Bee", b.Name);
				Assert.Null(project.AllCategories.FindId(a1.Id));
				// C stays deleted; its new subcategory and the category added here under A1 go to the top level.
				Assert.Null(project.AllCategories.FindId(c.Id));
				Assert.Equal(EntityState.Deleted, project.PersistenceManager.GetEntityState(c));
				Assert.Equal(new[] { "A", "Bee", "C1", "D", "N", "d (2)" }, project.Categories.Select(category => category.Name).OrderBy(name => name, StringComparer.Ordinal));
				Assert.Same(project, n.Parent);
				Assert.Equal(EntityState.Added, project.PersistenceManager.GetEntityState(n));
				// The local d gave way to the other user's D.
				Assert.Equal("d (2)", localD.Name);
				// C1's place is saved as the user's (its parent is gone here); D, which the other user saved, is not a change.
				Assert.True(project.PersistenceManager.GetEntityChange(project.AllCategories.FindId(c1)).OriginalValuesMap.ContainsKey(nameof(ZenlaNia.Garvetro.Category.ParentCategory)));
				Assert.Null(project.PersistenceManager.GetEntityChange(project.AllCategories.FindId(d)));
			}
		}

		[Fact]
		public void AValueChangedHereStaysAndTheOtherUsersValuesAreTaken()
		{
			using (var project = new Project())
			{
				var keyword = project.Keywords.Add(new Keyword(project, "Before"));
				var other = project.Keywords.Add(new Keyword(project, "Other"));
				var quotation = NewKnowledgeItem(project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Book" }), "Before");
				project.PersistenceManager.AcceptChanges();
				// Changed here: the keyword's name. Unchanged here: the other keyword and the knowledge item, which take the other user's single value.
				keyword.Name = "Mine";

				Sync(project, updated: new JArray(
					Entity<Keyword>(keyword.Id, new { Name = "Theirs", Notes = "their notes" }),
					Entity<Keyword>(other.Id, new { Name = "Renamed" }),
					Entity<KnowledgeItem>(quotation.Id, new { CoreStatement = "After" })));

				Assert.Equal("Mine", keyword.Name);
				Assert.Equal("their notes", keyword.Notes);
				var change = project.PersistenceManager.GetEntityChange(keyword);
				Assert.True(change.OriginalValuesMap.ContainsKey("Name"));
				Assert.False(change.OriginalValuesMap.ContainsKey("Notes"));
				Assert.Equal("Renamed", other.Name);
				Assert.Equal("After", quotation.CoreStatement);
			}
		}

		[Fact]
		public void KeywordsOfOneKeyBecomeOne()
		{
			using (var project = new Project())
			{
				var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Book" });
				var quotation = NewKnowledgeItem(reference, "Claim");
				var local = project.Keywords.Add(new Keyword(project, "Novel") { Notes = "mine" });
				var renamed = project.Keywords.Add(new Keyword(project, "Roman"));
				var epic = project.Keywords.Add(new Keyword(project, "Epic"));
				reference.Keywords.Add(local);
				quotation.Keywords.Add(local);
				quotation.Keywords.Add(epic);
				project.PersistenceManager.AcceptChanges();

				// The other user added "novel" (so the local "Novel" goes into it) and renamed "Roman" to "Epic" (so the local "Epic" goes into it).
				var inserted = Guid.NewGuid();
				Sync(project, new JArray(Entity<Keyword>(inserted, new { Name = "novel", Notes = "theirs" })), new JArray(Entity<Keyword>(renamed.Id, new { Name = "Epic" })));

				var novel = project.Keywords.FindId(inserted);
				Assert.Equal(new[] { "Epic", "novel" }, project.Keywords.Select(keyword => keyword.Name).OrderBy(name => name));
				Assert.Equal(new[] { novel }, reference.Keywords);
				Assert.Equal(new[] { novel, renamed }, quotation.Keywords);
				Assert.Equal("theirs // mine", novel.Notes);
				Assert.Equal(EntityState.Deleted, project.PersistenceManager.GetEntityState(local));
				Assert.Equal(EntityState.Deleted, project.PersistenceManager.GetEntityState(epic));
				// The reference and the knowledge item are saved with their new keyword.
				Assert.True(project.PersistenceManager.GetEntityChange(reference).OriginalValuesMap.ContainsKey("Keywords"));
				Assert.True(project.PersistenceManager.GetEntityChange(quotation).OriginalValuesMap.ContainsKey("Keywords"));
			}
		}

		[Fact]
		public void AnotherUsersKnowledgeItemListsAreTaken()
		{
			using (var project = new Project())
			{
				var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Book" });
				var first = NewKnowledgeItem(reference, "First");
				var second = NewKnowledgeItem(reference, "Second");
				var keyword = project.Keywords.Add(new Keyword(project, "Topic"));
				var category = project.Categories.Add("Chapter");
				first.Keywords.Add(keyword);
				project.PersistenceManager.AcceptChanges();

				Sync(project, new JArray(Entity<Category>(category.Id, new { Name = "Chapter", Index = 0, KnowledgeItems = first.Id + ";" + second.Id })),
					new JArray(Entity<Keyword>(keyword.Id, new { KnowledgeItems = second.Id.ToString() })), "RefreshCategoriesHierarchy");

				Assert.Equal(new[] { second }, keyword.KnowledgeItems);
				Assert.Equal(new[] { first, second }, category.KnowledgeItems);
			}
		}

		[Fact]
		public void ATopLevelCategoryWithANullParentIsTaken()
		{
			using (var project = new Project())
			{
				var a = project.Categories.Add("A");
				project.PersistenceManager.AcceptChanges();

				var category = Category(a.Id, "Renamed", 0);
				category["ParentCategory"] = JValue.CreateNull();
				Sync(project, new JArray(category), actions: "RefreshCategoriesHierarchy");

				Assert.Equal("Renamed", project.Categories.Single().Name);
			}
		}

	}
}
