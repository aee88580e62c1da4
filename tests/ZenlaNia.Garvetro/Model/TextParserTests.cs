using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests.Model
{
	public class TextParserTests
	{
		[Fact]
		public void KeywordTextParserReusesProjectKeywordsAndDropsRepeats()
		{
			using (var project = new Project())
			{
				var history = project.Keywords.Add(new Keyword(project, "History"));

				// Entries are split on ";", trimmed, and empty entries are skipped. "Novel"
				// repeats "novel" in another case and is dropped, so the first spelling is kept.
				var keywords = KeywordTextParser.Parse(" novel; history ;; Novel ", project);

				Assert.Equal(new[] { "novel", "History" }, keywords.Select(k => k.Name));
				Assert.Same(history, keywords[1]);
				// "history" resolves to the project's "History"; "novel" is new and is not yet
				// bound.
				Assert.False(keywords[0].IsBound);
				Assert.Equal("novel, History", KeywordTextParser.Join(keywords, ", "));
				// Joining null gives an empty string.
				Assert.Equal(string.Empty, KeywordTextParser.Join(null));
			}
		}

		[Fact]
		public void PersonTextParserReadsNamePartsAndReusesProjectPersons()
		{
			using (var project = new Project())
			{
				var mann = project.Persons.Add(new Person(project, "Mann", "Thomas"));

				// The separator is a regular expression, so both ";" and "/" split. Without a
				// comma a name is read first name first, with "van" as prefix. A third comma part
				// is read as a suffix.
				var persons = PersonTextParser.ParseJoinedPersonNames("Mann, Thomas; Goethe, Johann Wolfgang von / Ludwig van Beethoven; Smith, John, Jr.", "[;/]", project);

				Assert.Same(mann, persons[0]);
				Assert.Equal(new[] { "Goethe", "Johann", "Wolfgang", "von" }, new[] { persons[1].LastName, persons[1].FirstName, persons[1].MiddleName, persons[1].Prefix });
				Assert.Equal(new[] { "Beethoven", "Ludwig", "van" }, new[] { persons[2].LastName, persons[2].FirstName, persons[2].Prefix });
				Assert.Equal("Jr.", persons[3].Suffix);
				// Read as first name then last name, "Thomas Mann" resolves to the project's
				// existing person.
				Assert.Single(PersonTextParser.ParseJoinedPersonNames("Thomas Mann", new PersonTextParserSettings(";", PersonNameSequence.FirstnameLastname), project), mann);
			}
		}

		[Fact]
		public void PublisherTextParserSplitsOnTheGivenPattern()
		{
			using (var project = new Project())
			{
				// The trailing "/" and its blank entry yield no publisher.
				var publishers = PublisherTextParser.Parse("Fischer / Suhrkamp /  ", "/", project);
				Assert.Equal(new[] { "Fischer", "Suhrkamp" }, publishers.Select(p => p.Name));
			}
		}
	}
}
