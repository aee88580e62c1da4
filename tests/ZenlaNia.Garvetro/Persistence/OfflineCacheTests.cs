using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Breeze.ContextProvider;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;
using ZenlaNia.Garvetro.Serialization;

namespace Garvetro.Tests.Persistence
{
	// A cloud project's offline cache keeps the project as XML and its unsaved changes as JSON (LocalProjectCache).
	public class OfflineCacheTests
	{
		[Fact]
		public async Task ProjectXmlAndChangeMapComeBackIntoAProject()
		{
			// A folder of its own per run, so runs cannot meet; the finally removes it even when
			// an assertion fails.
			var folder = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				using (var project = new Project())
				using (var copy = new Project())
				{
					var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", Date = "1924" });
					reference.Authors.Add(new Person(project, "Mann", "Thomas"));
					reference.Keywords.Add(new Keyword(project, "Novel"));
					var category = project.Categories.Add(new Category(project, "Fiction"));
					category.Categories.Add("Classics");
					reference.Categories.Add(category.Categories[0]);
					project.SaveAsXml(Path.Combine(folder, "project.xml"), ProjectXmlExportCompatibility.Garvetro6);

					// A second project reads the XML alone, so the IDs, the links and the category
					// parent come from the file and not from shared objects.
					new XmlToProject(copy).Load(Path.Combine(folder, "project.xml"));
					var loaded = copy.References.Single();
					Assert.Equal(reference.Id, loaded.Id);
					Assert.Equal("Der Zauberberg", loaded.Title);
					Assert.Equal("Mann", loaded.Authors.Single().LastName);
					Assert.Equal("Novel", loaded.Keywords.Single().Name);
					Assert.Equal("Classics", loaded.Categories.Single().Name);
					Assert.Equal("Fiction", loaded.Categories.Single().ParentCategory.Name);
					Assert.False(copy.IsDirty);

					// The unsaved changes: the reference is modified, a new keyword added.
					var changeMap = ChangeMapUtility.Clone(project.PersistenceManager.ChangeMap);
					// Replacing the cloned entry marks the reference Modified; the old title is
					// kept as the original value the cache must give back.
					changeMap[reference] = new EntityChange(EntityState.Modified);
					changeMap[reference].OriginalValuesMap["Title"] = "Zauberberg";
					var mapFile = Path.Combine(folder, "changemap.json");
					await LocalProjectCache.CreateChangemapFileAsync(changeMap, project, mapFile);

					// The map is read against the copy, so its entries are found by ID on the
					// copy's entities; the keyword, never saved, comes back as Added.
					var parsed = JObject.Parse(File.ReadAllText(mapFile)).ParseChangeMap(copy);
					Assert.Equal(EntityState.Modified, parsed[loaded].EntityState);
					Assert.Equal("Zauberberg", parsed[loaded].OriginalValuesMap["Title"]);
					Assert.Equal(EntityState.Added, parsed[copy.Keywords.Single()].EntityState);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
