using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Citations;

namespace Garvetro.Tests.Citations
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel with each other, and the cleanup's
	/// ClearAllPools reaches every SQLite pool in the process.
	/// </summary>
	[Collection(nameof(Engine.SQLiteAlone))]
	public class CloudPublicationTests
	{
		static CloudPlaceholderEntry Entry(Guid referenceId, string prefix = null)
		{
			return new CloudPlaceholderEntry { ReferenceId = referenceId, Prefix = prefix };
		}

		[Fact]
		public void ARequestsReadyPlaceholdersComeBackAsCitationsInStyleOrderWithTheBibliography()
		{
			// A fresh folder per run, so a database left behind by an earlier failed run cannot be
			// picked up.
			var folder = Path.Combine(Path.GetTempPath(), "cloudpublication-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, "Test.ctv6");
			ZenlaNia.Garvetro.Persistence.SQLiteProjectCreator.CreateAsync(new ProjectCreationOptions { ConnectionString = path, ProjectName = "Test" }, CancellationToken.None).GetAwaiter().GetResult();
			var engine = GarvetroEngine.CreateVolatileEngine();
			var project = new Project(engine, new DesktopProjectConfiguration(engine, path));
			try
			{
				var references = new[] { Tuple.Create("Miller", "Apples and Pears", "2019"), Tuple.Create("Smith", "Bananas", "2020") }.Select(item =>
				{
					var reference = new Reference(project, ReferenceType.Book) { Title = item.Item2, Date = item.Item3 };
					reference.Authors.Add(new Person(project, item.Item1));
					project.References.Add(reference);
					return reference;
				}).ToList();
				var style = engine.CitationStyleManager.GarvetroDefaultCitationStyle;
				// The request lists Smith before Miller. This sort puts Miller first, and the "see
				// " prefix moves with its entry.
				style.InTextCitationRuleSet.SortOption = CitationStyleSortOption.AuthorYearTitle;

				// The second placeholder comes first in the request and cites a reference the project lacks.
				var request = new CloudFormatPublicationRequest
				{
					CitationStyleId = style.Id.ToString(),
					Placeholders = new[]
					{
						new CloudPlaceholder { Id = "b", IndexForSorting = 1, Entries = new List<CloudPlaceholderEntry> { Entry(Guid.NewGuid()) } },
						new CloudPlaceholder { Id = "a", IndexForSorting = 0, Entries = new List<CloudPlaceholderEntry> { Entry(references[1].Id), Entry(references[0].Id, "see ") } },
					}
				};
				var publication = new CloudPublication(engine, project, request);
				publication.Format();
				var result = publication.Result;

				// Placeholder "b" cites no reference of the project and yields no citation, so
				// only "a" is left.
				var citation = result.PlaceholderCitations.Single();
				Assert.Equal("a", citation.Id);
				Assert.Equal("(see Miller 2019; Smith 2020)", string.Concat(citation.TextUnits.Select(unit => unit.Text)));

				var bibliography = result.BibliographyCitation;
				Assert.Equal("Bibliography", bibliography.BibliographyHeading[0].Text);
				var units = bibliography.PlaceholderCitations.Single().TextUnits;
				// Runs of one style are joined; each entry but the last ends with a paragraph break.
				Assert.Equal(new[] { "Miller (2019): ", "Apples and Pears", ".", "Smith (2020): ", "Bananas", "." }, units.Select(unit => unit.Text));
				// Only the last unit of an entry that is followed by another entry carries the
				// break.
				Assert.Equal(new[] { false, false, true, false, false, false }, units.Select(unit => unit.InsertParagraphAfter));
			}
			finally
			{
				project.Dispose();
				// Pooled connections can keep the database file open, which would make the delete
				// below fail.
				System.Data.SQLite.SQLiteConnection.ClearAllPools();
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AnOrderedBibliographyNumbersOnlyTheEntriesItShows()
		{
			using (var temp = EngineProject.Start())
			{
				var project = temp.Project;
				var references = new[] { "Miller", "Smith" }.Select(author =>
				{
					var reference = new Reference(project, ReferenceType.Book) { Title = "Fruit", Date = "2019" };
					reference.Authors.Add(new Person(project, author));
					return project.References.Add(reference);
				}).ToList();
				var style = temp.Engine.CitationStyleManager.GarvetroDefaultCitationStyle;
				style.BibliographyRuleSet.ListFormat = CitationStyleListFormat.OrderedList;

				// Miller is cited without a bibliography entry.
				var hidden = Entry(references[0].Id);
				// NoBib keeps the entry in the citation but out of the bibliography.
				hidden.NoBib = true;
				var request = new CloudFormatPublicationRequest
				{
					CitationStyleId = style.Id.ToString(),
					Placeholders = new[] { new CloudPlaceholder { Id = "a", IndexForSorting = 0, Entries = new List<CloudPlaceholderEntry> { hidden, Entry(references[1].Id) } } }
				};
				var publication = new CloudPublication(temp.Engine, project, request);
				publication.Format();

				var text = string.Concat(publication.Result.BibliographyCitation.PlaceholderCitations.Single().TextUnits.Select(unit => unit.Text));
				// With Miller hidden, Smith is the first shown entry and gets number 1, not 2.
				Assert.StartsWith("[1]\tSmith", text);
			}
		}
	}
}
