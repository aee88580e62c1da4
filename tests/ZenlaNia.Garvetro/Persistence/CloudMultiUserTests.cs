using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Breeze.ContextProvider;
using Garvetro.Tests.DataExchange;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenlaNia.Azure;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Persistence;

namespace Garvetro.Tests.Persistence
{
	// A cloud project takes over what other members saved (DesktopCloudMultiUserManager), as the SignalR
	// "UpdateLocalRepository" message and the cloud open ask for it: a save with the multi-user update.
	public class CloudMultiUserTests
	{
		/// <summary>
		/// A DesktopCloud project in a volatile engine, whose changeset is set so that the diff
		/// request asks from it.
		/// </summary>
		static Project OpenCloudProject(long changeset)
		{
			var engine = GarvetroEngine.CreateVolatileEngine();
			var project = new Project(engine, new DesktopProjectConfiguration(engine, ProjectType.DesktopCloud, "Key=cloud-test;Name=Cloud test"));
			project.PersistenceManager.Changeset = changeset;
			return project;
		}

		/// <summary>
		/// The diff has the shape changeset, inserted, updated, deleted. Any array not given is
		/// sent empty.
		/// </summary>
		static JObject Diff(long changeset, JArray inserted = null, JArray updated = null, JArray deleted = null)
		{
			return new JObject { ["changeset"] = changeset, ["inserted"] = inserted ?? new JArray(), ["updated"] = updated ?? new JArray(), ["deleted"] = deleted ?? new JArray() };
		}

		/// <summary>
		/// AddFirst is called for Id and then for $type, so the object starts with $type and then
		/// Id. Json.NET by default reads type metadata only as the first property.
		/// </summary>
		static JObject Entity(string type, Guid id, object values)
		{
			var entity = JObject.FromObject(values);
			entity.AddFirst(new JProperty("Id", id.ToString()));
			entity.AddFirst(new JProperty("$type", "ZenlaNia.Garvetro." + type + ", ZenlaNia.Garvetro"));
			return entity;
		}

		[Fact]
		public async Task UpdateLocalRepositoryFetchesTheChangesSinceTheProjectsChangesetAndTakesThemOver()
		{
			var personId = Guid.NewGuid();
			var diff = Diff(8, new JArray(Entity("Person", personId, new { LastName = "Mann", FirstName = "Thomas" })));
			// The local server answers every request with 200 and the same diff, at the cloud API
			// authority.
			using (var api = new LocalServer(request => (200, diff.ToString(), null), address: UrlConstants.Authority))
			using (var project = OpenCloudProject(7))
			{
				// The callback returns before the diff is fetched. The loop waits up to 200 × 50
				// ms = 10 s for the changeset to reach 8.
				project.PersistenceManager.UpdateLocalRepositoryCallback(8);
				for (var i = 0; i < 200 && project.PersistenceManager.Changeset != 8; i++) await Task.Delay(50);

				// The request asks for the changes since 7, the project's own changeset, not since
				// the 8 that was announced.
				Assert.Equal("GET /api/GarvetroEntities?operation=ChangesetDiffDesktopCloud&changeset=7", api.Requests.Single());
				Assert.Equal(8, project.PersistenceManager.Changeset);
				Assert.Equal("Mann", project.Persons.FindId(personId).LastName);
				// Another member's entity is no change of this user's.
				Assert.False(project.IsDirty);
				Assert.False(project.PersistenceManager.IsMultiUserSync);
			}
		}

		[Fact]
		public async Task ARefusedWebApiLeavesTheProjectAsItWas()
		{
			// Every request is refused with 503.
			using (var api = new LocalServer(request => (503, "refused", null), address: UrlConstants.Authority))
			using (var project = OpenCloudProject(7))
			{
				await project.SaveAsync(new DesktopDatabaseSaveOptions { ForceMultiUserUpdate = true }, CancellationToken.None);

				// There is exactly one request and no retry. The changeset stays at 7.
				Assert.Single(api.Requests);
				Assert.Equal(7, project.PersistenceManager.Changeset);
				Assert.False(project.PersistenceManager.IsMultiUserSync);
			}
		}

		[Fact]
		public async Task ADiffInsertsUpdatesAndDeletes()
		{
			using (var project = new Project())
			{
				var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Zauberberg" });
				var old = reference.Keywords.Add(new Keyword(project, "Old"));
				var quotation = new KnowledgeItem(reference) { CoreStatement = "Time" };
				reference.Quotations.Add(quotation);
				project.PersistenceManager.AcceptChanges();
				Guid personId = Guid.NewGuid(), keywordId = Guid.NewGuid(), bookId = Guid.NewGuid(), quoteId = Guid.NewGuid();

				// The knowledge item comes before the book it points to, and the keyword points to
				// an existing quotation. Both links must still resolve. The deleted "Old" keyword
				// also leaves the reference.
				await new DesktopCloudMultiUserManager(project).ExecuteAsync(Diff(12,
					new JArray(Entity("KnowledgeItem", quoteId, new { CoreStatement = "Decline", Reference = bookId.ToString() }), Entity("Reference", bookId, new { Title = "Buddenbrooks" }),
						Entity("Person", personId, new { LastName = "Mann" }), Entity("Keyword", keywordId, new { Name = "Novel", KnowledgeItems = quotation.Id.ToString() })),
					new JArray(Entity("Reference", reference.Id, new { Title = "Der Zauberberg", HasLabel1 = true })),
					new JArray(new JObject { ["EntityName"] = "Keyword", ["Id"] = old.Id.ToString() })), CancellationToken.None);

				Assert.Equal(12, project.PersistenceManager.Changeset);
				Assert.Equal("Mann", project.Persons.FindId(personId).LastName);
				Assert.Equal(quoteId, project.References.FindId(bookId).Quotations.Single().Id);
				Assert.Equal("Novel", project.Keywords.FindId(keywordId).Name);
				Assert.Equal(quotation, project.Keywords.FindId(keywordId).KnowledgeItems.Single());
				Assert.Equal("Der Zauberberg", reference.Title);
				Assert.True(reference.HasLabel1);
				Assert.Null(project.Keywords.FindId(old.Id));
				Assert.Empty(reference.Keywords);
				Assert.False(project.IsDirty);
			}
		}

		[Fact]
		public async Task TheUsersUnsavedValueWinsOverAnotherMembersAndStaysToBeSaved()
		{
			using (var project = new Project())
			{
				var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Zauberberg" });
				project.PersistenceManager.AcceptChanges();
				reference.Title = "The Magic Mountain";

				// The user changed Title but has not saved it. The other member changed Title and
				// Edition.
				await new DesktopCloudMultiUserManager(project).ExecuteAsync(Diff(3, updated: new JArray(
					Entity("Reference", reference.Id, new { Title = "Der Zauberberg", Edition = "2" }))), CancellationToken.None);

				Assert.Equal("The Magic Mountain", reference.Title);
				Assert.Equal("2", reference.Edition);
				var change = project.PersistenceManager.GetEntityChange(reference);
				Assert.Equal(EntityState.Modified, change.EntityState);
				// Only the user's Title counts as a pending change. The Edition taken over does
				// not.
				Assert.True(change.OriginalValuesMap.ContainsKey("Title"));
				Assert.False(change.OriginalValuesMap.ContainsKey("Edition"));
				// The other member's title is kept in MultiUserChanges, not applied.
				Assert.Equal("Der Zauberberg", change.MultiUserChanges.Cast<PropertyValuePair<Reference>>().Single().Value);
			}
		}

		[Fact]
		public async Task AnotherMembersKeywordOfTheSameNameTakesTheUnsavedLocalOnesPlace()
		{
			using (var project = new Project())
			{
				var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Zauberberg" });
				project.PersistenceManager.AcceptChanges();
				var local = reference.Keywords.Add(new Keyword(project, "Novel"));
				var keywordId = Guid.NewGuid();

				// The other member's keyword has the same name as the user's unsaved one and takes
				// its place, also in the reference.
				await new DesktopCloudMultiUserManager(project).ExecuteAsync(Diff(4, new JArray(Entity("Keyword", keywordId, new { Name = "Novel" }))), CancellationToken.None);

				var kept = project.Keywords.Single();
				Assert.Equal(keywordId, kept.Id);
				Assert.Same(kept, reference.Keywords.Single());
				// The local keyword was never saved: it is forgotten; the reference's new keyword is saved.
				Assert.Null(project.PersistenceManager.GetEntityChange(local));
				Assert.True(project.PersistenceManager.GetEntityChange(reference).OriginalValuesMap.ContainsKey("Keywords"));
			}
		}
	}
}
