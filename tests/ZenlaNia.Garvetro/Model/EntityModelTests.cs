using System.Linq;
using Breeze.ContextProvider;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Metadata;

namespace Garvetro.Tests.Model
{
	public class EntityModelTests
	{
		/// <summary>
		/// Adds the reference to the project before its authors, so each author is added to a
		/// reference that already belongs to the project.
		/// </summary>
		static Reference NewBook(Project project, string title, params string[] authorLastNames)
		{
			var reference = new Reference(project, ReferenceType.Book) { Title = title };
			project.References.Add(reference);
			foreach (var lastName in authorLastNames) reference.Authors.Add(new Person(project, lastName));
			return reference;
		}

		[Fact]
		public void ReferenceWithAuthorsAndKeywordsLinksProjectEntities()
		{
			using (var project = new Project())
			{
				// The spaces around the title are there on purpose: the Title assertion below
				// expects them trimmed.
				var reference = NewBook(project, "  Der Zauberberg ", "Mann");
				reference.Date = "1924";
				reference.Keywords.Add(new Keyword(project, "Novel"));

				// A second person with the same name is the project's existing one.
				var other = NewBook(project, "Buddenbrooks", "Mann");
				Assert.Same(reference.Authors[0], other.Authors[0]);
				Assert.Single(project.Persons);
				Assert.Same(project.Keywords.FindKey("novel"), reference.Keywords.Single());

				Assert.Equal("Der Zauberberg", reference.Title);
				// ShortTitle is "LastName Year – Title". With a second author it becomes "Mann,
				// Fischer 1924 – Der Zauberberg".
				Assert.Equal("Mann 1924 – Der Zauberberg", reference.ShortTitle);
				reference.Authors.Add(new Person(project, "Fischer"));
				Assert.Equal("Mann, Fischer 1924 – Der Zauberberg", reference.ShortTitle);

				// Removing a person from the project takes it out of every reference.
				project.Persons.Remove(project.Persons.FindKey(new Person(project, "Mann").Key));
				Assert.Equal(new[] { "Fischer" }, reference.Authors.Select(a => a.LastName));
				// The second book had "Mann" as its only author, so it is left with none.
				Assert.Empty(other.Authors);
			}
		}

		[Fact]
		public void ACustomImportGroupIsNamedByASourceWithBraces()
		{
			using (var project = new Project())
			{
				var importGroup = new ImportGroup(project, ImportGroupType.Custom) { Source = "Export {Thesis}" };
				// FullName is the Source as written, braces included, then a space and CreatedOn
				// in the culture's "g" format.
				Assert.Equal("Export {Thesis} " + importGroup.CreatedOn.ToString("g"), importGroup.FullName);
			}
		}

		[Fact]
		public void AChaptersShortTitleTakesTheYearOfItsBookAndFollowsItsChange()
		{
			using (var project = new Project())
			{
				var book = new Reference(project, ReferenceType.BookEdited) { Title = "The Mind's I", Date = "1981" };
				project.References.Add(book);
				// The chapter has no Date of its own, so its ShortTitle takes the year of its
				// ParentReference.
				var chapter = new Reference(project, ReferenceType.Contribution) { Title = "Minds, brains, and programs", ParentReference = book };
				project.References.Add(chapter);
				chapter.Authors.Add(new Person(project, "Searle"));
				Assert.Equal("Searle 1981 – Minds, brains, and programs", chapter.ShortTitle);
				// Setting the book's Year, not its Date, must also reach the chapter's ShortTitle.
				book.Year = "1980";
				Assert.Equal("Searle 1980 – Minds, brains, and programs", chapter.ShortTitle);
			}
		}

		[Fact]
		public void ChangesMakeTheProjectDirtyUntilAccepted()
		{
			using (var project = new Project())
			{
				Assert.False(project.IsDirty);
				var reference = NewBook(project, "Title", "Author");
				Assert.True(project.IsDirty);
				Assert.Equal(EntityState.Added, project.PersistenceManager.GetEntityState(reference));

				project.PersistenceManager.AcceptChanges();
				Assert.False(project.IsDirty);

				string changed = null;
				reference.PropertyChanged += (sender, e) => changed = e.PropertyName;
				// Assigning the value the reference already has must not make the project dirty.
				reference.Title = "Title";
				Assert.False(project.IsDirty);
				reference.Notes = "read twice";
				Assert.Equal("Notes", changed);
				Assert.Equal(EntityState.Modified, project.PersistenceManager.GetEntityState(reference));
				Assert.Contains(ReferencePropertyDescriptor.Notes, project.PersistenceManager.GetModifiedProperties(reference));

				// A loop that changes each reference, as a macro does, runs through the collection, also where a change moves the reference.
				NewBook(project, "Other", "Author");
				// The References collection is in title order here ("Z Other" before "Z Title"). A
				// change that reorders it must still let the loop visit each reference exactly
				// once.
				foreach (var each in project.References) each.Notes = "checked";
				Assert.All(project.References, each => Assert.Equal("checked", each.Notes));
				// Renaming moves entries during the loop. The expected titles show that each
				// reference got exactly one "Z " prefix.
				foreach (var each in project.References) each.Title = "Z " + each.Title;
				Assert.Equal(new[] { "Z Other", "Z Title" }, project.References.Select(each => each.Title));

				project.References.Remove(reference);
				Assert.Equal(EntityState.Deleted, project.PersistenceManager.GetEntityState(reference));

				// An entity added and deleted before saving leaves nothing to save.
				project.PersistenceManager.AcceptChanges();
				// This reference is added and removed while nothing is pending, so IsDirty must
				// end up false.
				var temporary = new Reference(project);
				project.References.Add(temporary);
				project.References.Remove(temporary);
				Assert.False(project.IsDirty);
			}
		}

		[Fact]
		public void MergeReferenceFillsOrOverridesAndJoinsNotes()
		{
			using (var project = new Project())
			using (var online = new Project())
			{
				var reference = NewBook(project, "Own title", "Mann");
				reference.Notes = "own note";
				// "Fischer" is in the project before the merge. The merge must reuse that person,
				// so the count stays at 2 (Mann, Fischer).
				var fischer = project.Persons.Add(new Person(project, "Fischer"));
				var found = NewBook(online, "Found title", "Mann", "Fischer");
				found.PlaceOfPublication = "Berlin";
				found.Notes = "found note";
				found.Isbn = "978-3-10-048159-0";

				// Without override, own values are kept and only empty ones are filled. Notes are
				// joined as "own note // found note".
				reference.MergeReference(found, false);
				Assert.Equal("Own title", reference.Title);
				Assert.Equal("Berlin", reference.PlaceOfPublication);
				Assert.Equal("978-3-10-048159-0", (string)reference.Isbn);
				Assert.Equal("own note // found note", reference.Notes);
				Assert.Equal(new[] { "Mann", "Fischer" }, reference.Authors.Select(a => a.LastName));
				Assert.Same(fischer, reference.Authors[1]);
				Assert.Equal(2, project.Persons.Count);

				// Merging again changes nothing; with override the found values win, except omitted ones.
				reference.MergeReference(found, false);
				Assert.Equal("own note // found note", reference.Notes);
				// PlaceOfPublication is left out of the override. The authors stay at 2, so merged
				// authors are not added twice.
				reference.MergeReference(found, true, ReferencePropertyId.PlaceOfPublication);
				Assert.Equal("Found title", reference.Title);
				Assert.Equal(2, reference.Authors.Count);
			}
		}

		[Fact]
		public void SubEntitiesOfAReferenceJoinAndLeaveTheProjectWithIt()
		{
			using (var project = new Project())
			{
				var reference = NewBook(project, "Title", "Author");
				// An https address is expected to be a RemoteUri.
				var location = new Location(reference, LocationType.ElectronicAddress, "https://example.org/a.pdf", string.Empty);
				reference.Locations.Add(location);
				location.Annotations.Add(new Annotation(location) { Notes = "important" });
				var quotation = new KnowledgeItem(reference) { CoreStatement = "Thesis" };
				reference.Quotations.Add(quotation);
				quotation.Keywords.AddRange(new[] { new Keyword(project, "A"), new Keyword(project, "B") });
				// ReplaceBy keeps the given order: "C" first, then the existing "A", found by the
				// key "a".
				quotation.Keywords.ReplaceBy(new[] { new Keyword(project, "C"), project.Keywords.FindKey("a") });
				Assert.Equal(new[] { "C", "A" }, quotation.Keywords.Select(k => k.Name));
				reference.Tasks.Add(new TaskItem(project, "Read it"));
				// FullName of a library location is the library name, a space, then the signature:
				// "State Library A 12".
				var shelf = new Location(reference, LocationType.Library, string.Empty, "A 12") { Library = new Library(project, "State Library") };
				reference.Locations.Add(shelf);

				Assert.Equal(LinkedResourceType.RemoteUri, location.Address.LinkedResourceType);
				Assert.Equal("State Library A 12", shelf.FullName);
				Assert.Same(reference, project.AllKnowledgeItems.Single().Reference);
				Assert.Equal(2, project.AllLocations.Count);
				Assert.Single(project.AllAnnotations);
				Assert.Single(project.Libraries);

				project.PersistenceManager.AcceptChanges();
				// Editing only the abstract text must mark the reference itself as Modified.
				reference.Abstract.Text = "Short abstract";
				Assert.Equal(EntityState.Modified, project.PersistenceManager.GetEntityState(reference));

				// Removing the reference takes its locations, annotations, knowledge items and
				// tasks out of the project with it.
				project.References.Remove(reference);
				Assert.Empty(project.AllLocations);
				Assert.Empty(project.AllAnnotations);
				Assert.Empty(project.AllKnowledgeItems);
				Assert.Empty(project.AllTaskItems);
				Assert.Equal(EntityState.Deleted, project.PersistenceManager.GetEntityState(location));
			}
		}

		[Fact]
		public void CopiesOfAReferenceShareKeyedEntitiesAndCopyTheirSubEntities()
		{
			using (var project = new Project())
			using (var other = new Project())
			{
				var reference = NewBook(project, "Title", "Author");
				reference.Keywords.Add(new Keyword(project, "Topic"));
				reference.Locations.Add(new Location(reference, LocationType.Library, string.Empty, "B 7") { Library = new Library(project, "City Library") });
				reference.Quotations.Add(new KnowledgeItem(reference) { CoreStatement = "Claim" });

				ClonePool.Reset();
				// With MatchById false the copy gets a new Id. Within the same project, authors
				// and libraries are the same instances, while quotations are new objects (2 in the
				// project afterwards).
				var copy = reference.Clone(project, new GarvetroEntityCloneOptions { MatchById = false });
				project.References.Add(copy);
				Assert.NotEqual(reference.Id, copy.Id);
				Assert.Same(reference.Authors[0], copy.Authors[0]);
				Assert.Same(reference.Locations[0].Library, copy.Locations[0].Library);
				Assert.NotSame(reference.Quotations[0], copy.Quotations[0]);
				Assert.Equal(2, project.AllKnowledgeItems.Count);
				Assert.Equal(2, project.AllLocations.Count);

				ClonePool.Reset();
				// Copied into another project with the original Id, the author, library and
				// quotation are entities of that project. The source project keeps its single
				// person.
				var moved = reference.Clone(other, GarvetroEntityCloneOptions.RetainOriginalId);
				other.References.Add(moved);
				Assert.Equal(reference.Id, moved.Id);
				Assert.Same(other, moved.Authors[0].Project);
				Assert.Equal("City Library", other.Libraries.Single().Name);
				Assert.Equal("Claim", other.AllKnowledgeItems.Single().CoreStatement);
				Assert.Single(project.Persons);
			}
		}

		[Fact]
		public void KeysAreBuiltFromNameAndYearAndMadeUnique()
		{
			using (var project = new Project())
			{
				var first = NewBook(project, "Erster Band", "Müller");
				// Only the year 1924 of this full date goes into the key.
				first.Date = "12.3.1924";
				var second = NewBook(project, "Zweiter Band", "Müller");
				second.Date = "1924";
				var anonymous = NewBook(project, "Ohne Autor");

				first.BibTeXKey = project.BibTeXKeyAssistant.GenerateKey(first, true);
				// "Müller" is written as "Muller" in the BibTeX key.
				Assert.Equal("Muller1924", first.BibTeXKey);
				// "Muller1924" is already taken by the first book, so the second book gets the
				// suffix "a".
				Assert.Equal("Muller1924a", project.BibTeXKeyAssistant.GenerateKey(second, true));
				Assert.Equal("Muller 1924", project.CitationKeyAssistant.GenerateKey(second));
				// A reference without an author cannot get a key, and GenerateKey then returns an
				// empty string.
				Assert.False(project.BibTeXKeyAssistant.CanGenerateKey(anonymous));
				Assert.Equal(string.Empty, project.BibTeXKeyAssistant.GenerateKey(anonymous, true));
			}
		}

		[Fact]
		public void ReferencesAreNumberedAndWrittenAsPlaceholders()
		{
			using (var project = new Project())
			{
				var first = NewBook(project, "Zauberberg", "Mann");
				var second = NewBook(project, "Abendland", "Adorno");
				// Sequence numbers follow the order of adding and start at 1.
				Assert.Equal(new[] { 1, 2 }, new[] { first.SequenceNumber, second.SequenceNumber });
				// AuthorYearTitle puts Adorno before Mann, whatever the order of adding.
				Assert.Equal(new[] { second, first }, project.References.OrderBy(r => r, ReferenceComparer.AuthorYearTitle));

				var parameters = new ZenlaNia.Garvetro.Citations.PlaceholderParameters
				{
					Prefix = "see",
					PageRange = PageRange.Empty.Update("12-14"),
					QuotationType = QuotationType.DirectQuotation,
					NoBib = true
				};
				// The prefix is quoted, "#1" is the sequence number, the page range follows the
				// colon, and NoBib adds "/nobib".
				Assert.Equal("{\"see\" Mann – Zauberberg #1D: 12-14 /nobib}", first.GetPlaceholder(parameters));
			}
		}

		[Fact]
		public void CategoriesFormAHierarchyAndLeaveReferencesWhenRemoved()
		{
			using (var project = new Project())
			{
				var methods = new Category(project, "Methods");
				var surveys = new Category(project, "Surveys");
				project.Categories.Add(new Category(project, "Theory"));
				project.Categories.Add(methods);
				methods.Categories.Add(surveys);
				// "2.1" means the first child of the second top-level category.
				Assert.Equal("2.1 Surveys", surveys.FullName);
				Assert.Equal("Methods > Surveys", surveys.GetPath(false));

				var reference = NewBook(project, "Title", "Author");
				reference.Categories.Add(surveys);
				// Repositioning to the project with no neighbour puts it first at the top level,
				// so it is numbered "1".
				surveys.Reposition(project, null);
				Assert.Equal("1 Surveys", surveys.FullName);
				Assert.True(surveys.IsBound);

				// Removing the category unbinds it and takes it out of every reference that used
				// it.
				project.Categories.Remove(surveys);
				Assert.False(surveys.IsBound);
				Assert.Empty(reference.Categories);
			}
		}

		[Fact]
		public void LinksWithoutEndsSortAndTakeClearedPages()
		{
			using (var project = new Project())
			{
				var unresolved = new EntityLink(project);
				// Null assigned to SourceData and TargetData reads back as an empty string. Two
				// links without ends compare as equal (0).
				var cleared = new EntityLink(project) { SourceData = null, TargetData = null };
				Assert.Equal(string.Empty, cleared.SourceData);
				Assert.Equal(string.Empty, cleared.TargetData);
				Assert.Equal(0, unresolved.CompareTo(cleared));

				// A link without a source sorts before one with a source, from either side.
				var linked = new EntityLink(project) { Source = NewBook(project, "Dune", "Herbert") };
				Assert.True(unresolved.CompareTo(linked) < 0);
				Assert.True(linked.CompareTo(unresolved) > 0);
			}
		}
	}
}
