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
	/// <summary>The rules of a cloud sync that takes over another user's changes: the user's own unsaved changes win.</summary>
	public class MultiUserSyncTests
	{
		static JObject Category(Category category, string name, int index, Guid? parentId = null) => Category(category.Id, name, index, parentId);

		static JObject Category(Guid id, string name, int index, Guid? parentId = null)
		{
			var json = new JObject { ["$type"] = typeof(Category).AssemblyQualifiedName, ["Id"] = id.ToString(), ["Name"] = name, ["Index"] = index };
			if (parentId != null) json["ParentCategory"] = parentId.Value.ToString();
			return json;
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

				// Here: C deleted, N added under A1 (not saved yet).
				project.Categories.Remove(c);
				var n = a1.Categories.Add("N");

				// The other user: A1 deleted, B renamed, a subcategory added under C, a new top-level category D.
				var c1 = Guid.NewGuid();
				var d = Guid.NewGuid();
				var diff = new JObject
				{
					["changeset"] = 7,
					["deleted"] = new JArray(),
					["updated"] = new JArray(),
					["inserted"] = new JArray(Category(a, "A", 0), Category(b, "Bee", 1), Category(c, "C", 2), Category(c1, "C1", 0, c.Id), Category(d, "D", 3)),
					["multiUserSpecialActions"] = "RefreshCategoriesHierarchy",
				};

				new DesktopCloudMultiUserManager(project).ExecuteAsync(diff, CancellationToken.None).Wait();

				Assert.Equal(7, project.PersistenceManager.Changeset);
				Assert.Equal("Bee", b.Name);
				Assert.Null(project.AllCategories.FindId(a1.Id));
				Assert.Empty(a.Categories);
				// C stays deleted; its new subcategory and the category added here under A1 go to the top level.
				Assert.Null(project.AllCategories.FindId(c.Id));
				Assert.Equal(EntityState.Deleted, project.PersistenceManager.GetEntityState(c));
				Assert.Equal(new[] { "A", "Bee", "C1", "D", "N" }, project.Categories.Select(category => category.Name).OrderBy(name => name));
				Assert.Same(project, n.Parent);
				Assert.Equal(EntityState.Added, project.PersistenceManager.GetEntityState(n));
				// C1's place is saved as the user's (its parent is gone here); D, which the other user saved, is not a change.
				var c1Change = project.PersistenceManager.GetEntityChange(project.AllCategories.FindId(c1));
				Assert.Equal(EntityState.Modified, c1Change.EntityState);
				Assert.True(c1Change.OriginalValuesMap.ContainsKey(nameof(ZenlaNia.Garvetro.Category.ParentCategory)));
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
				var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Book" });
				var quotation = new KnowledgeItem(reference) { CoreStatement = "Before" };
				reference.Quotations.Add(quotation);
				project.PersistenceManager.AcceptChanges();
				// Changed here: the keyword's name. Unchanged here: the other keyword and the knowledge item, which take the other user's single value.
				keyword.Name = "Mine";

				var diff = new JObject
				{
					["changeset"] = 3,
					["deleted"] = new JArray(),
					["inserted"] = new JArray(),
					["updated"] = new JArray(
						new JObject { ["$type"] = typeof(Keyword).AssemblyQualifiedName, ["Id"] = keyword.Id.ToString(), ["Name"] = "Theirs", ["Notes"] = "their notes" },
						new JObject { ["$type"] = typeof(Keyword).AssemblyQualifiedName, ["Id"] = other.Id.ToString(), ["Name"] = "Renamed" },
						new JObject { ["$type"] = typeof(KnowledgeItem).AssemblyQualifiedName, ["Id"] = quotation.Id.ToString(), ["CoreStatement"] = "After" }),
				};

				new DesktopCloudMultiUserManager(project).ExecuteAsync(diff, CancellationToken.None).Wait();

				Assert.Equal("Mine", keyword.Name);
				Assert.Equal("their notes", keyword.Notes);
				var change = project.PersistenceManager.GetEntityChange(keyword);
				Assert.True(change.OriginalValuesMap.ContainsKey("Name"));
				Assert.False(change.OriginalValuesMap.ContainsKey("Notes"));
				Assert.Equal("Renamed", other.Name);
				Assert.Equal("After", quotation.CoreStatement);
			}
		}
	}
}
