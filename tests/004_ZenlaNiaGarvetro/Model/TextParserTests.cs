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

				var keywords = KeywordTextParser.Parse(" novel; history ;; Novel ", project);

				Assert.Equal(new[] { "novel", "History" }, keywords.Select(k => k.Name));
				Assert.Same(history, keywords[1]);
				Assert.False(keywords[0].IsBound);
				Assert.Equal("novel, History", KeywordTextParser.Join(keywords, ", "));
				Assert.Equal(string.Empty, KeywordTextParser.Join(null));
			}
		}

		[Fact]
		public void PublisherTextParserSplitsOnTheGivenPattern()
		{
			using (var project = new Project())
			{
				var publishers = PublisherTextParser.Parse("Fischer / Suhrkamp /  ", "/", project);
				Assert.Equal(new[] { "Fischer", "Suhrkamp" }, publishers.Select(p => p.Name));
			}
		}
	}
}
