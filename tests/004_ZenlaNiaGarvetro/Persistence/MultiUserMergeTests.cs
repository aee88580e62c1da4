using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Metadata;

namespace Garvetro.Tests.Persistence
{
	/// <summary>The entities' rules that the cloud multi-user merge rests on.</summary>
	public class MultiUserMergeTests
	{
		[Fact]
		public void KeywordTakesOverTheOtherKeywordsReferencesKnowledgeItemsAndNotes()
		{
			using (var project = new Project())
			{
				var kept = project.Keywords.Add(new Keyword(project, "Climate"));
				var merged = project.Keywords.Add(new Keyword(project, "Klima") { Notes = "from the other user" });
				var other = project.Keywords.Add(new Keyword(project, "Ocean"));

				var first = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "First" });
				first.Keywords.Add(merged);
				first.Keywords.Add(other);
				var second = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Second" });
				second.Keywords.Add(kept);
				second.Keywords.Add(merged);
				var untouched = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Third" });
				untouched.Keywords.Add(other);
				var quotation = new KnowledgeItem(first) { CoreStatement = "Claim" };
				first.Quotations.Add(quotation);
				quotation.Keywords.Add(merged);

				// The kept keyword stands where the other one stood; a list that has both keeps one.
				Assert.Equal(new[] { first, second }, kept.MergeReferences(merged).OrderBy(r => r.Title));
				Assert.Equal(new[] { kept, other }, first.Keywords);
				Assert.Equal(new[] { kept }, second.Keywords);
				Assert.Equal(new[] { other }, untouched.Keywords);

				Assert.Equal(new[] { quotation }, kept.MergeKnowledgeItems(merged));
				Assert.Equal(new[] { kept }, quotation.Keywords);
				Assert.Empty(merged.KnowledgeItems);

				// Notes: an empty value takes the other's, differing ones are joined once.
				Assert.True(kept.MergePropertyValues(merged, KeywordPropertyDescriptor.Notes));
				Assert.Equal("from the other user", kept.Notes);
				merged.Notes = "more";
				Assert.True(kept.MergePropertyValues(merged, KeywordPropertyDescriptor.Notes));
				Assert.False(kept.MergePropertyValues(merged, KeywordPropertyDescriptor.Notes));
				Assert.Equal("from the other user // more", kept.Notes);
			}
		}

		[Fact]
		public void CategoryNamesOfOneParentAreMadeUnique()
		{
			using (var project = new Project())
			{
				var notes = project.Categories.Add("Notes");
				project.Categories.Add("notes (2)");
				notes.Categories.Add("Notes");

				Assert.Equal("Notes (3)", project.Categories.GetUniqueName("Notes", null));
				Assert.Equal("Notes", project.Categories.GetUniqueName("Notes", notes));
				Assert.Equal("NOTES (2)", notes.Categories.GetUniqueName("NOTES", null));
			}
		}
	}
}
