using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// COInS lines of a web page become references of a project of the engine.
	[Collection(nameof(Garvetro.Tests.Engine.SQLiteAlone))]
	public class COInSTests
	{
		[Fact]
		public async Task CoinsLinesBecomeReferencesAndContributionsGetTheirBook()
		{
			using var engineProject = await EngineProject.StartAsync();
			var project = engineProject.Project;
			// Turned off so that the ISBN of the book line adds no downloaded keywords to what is
			// asserted.
			engineProject.Engine.Settings.DataExchange.IsbnDownloadKeywords = false;
			var page =
				"<span class=\"Z3988\" title=\"ctx_ver=Z39.88-2004&amp;rft_val_fmt=info%3Aofi%2Ffmt%3Akev%3Amtx%3Ajournal&amp;rft.genre=article\"></span>\r\n" +
				"Coins: ctx_ver=Z39.88-2004&rft_val_fmt=info%3Aofi%2Ffmt%3Akev%3Amtx%3Ajournal&rft.genre=article&rft.atitle=Deserts+of+Arrakis&rft.jtitle=Science+Fiction+Studies" +
				"&rft.date=1965-08-01&rft.spage=S.+5&rft.epage=9&rft.aulast=Herbert&rft.aufirst=F&rft.subject=ecology&rft_id=info%3Adoi%2F10.1000%2Fxyz\r\n" +
				"Coins: ctx_ver=Z39.88-2004&rft.genre=bookitem&rft.atitle=The+Invincible&rft.btitle=Stories&rft.au=Stanis%C5%82aw+Lem&rft.au=Ursula+Guin+(Hrsg.)" +
				"&rft.isbn=978-3-16-148410-0&rft.date=ca.+1970&rft.pages=pp.+10-20\r\n";

			// The bookitem line yields two references, the contribution and then its book, so with
			// the article that makes three.
			var references = new COInS().Import(page, project);

			Assert.Equal(3, references.Count);
			var article = references[0];
			Assert.Same(ReferenceType.JournalArticle, article.ReferenceType);
			Assert.Equal("Deserts of Arrakis", article.Title);
			Assert.Equal("Science Fiction Studies", article.Periodical.Name);
			// Only the year of the full date is kept.
			Assert.Equal("1965", article.Year);
			// The "S. " before the start page is dropped, so "S. 5" and "9" give 5-9.
			Assert.Equal("5-9", article.PageRange.ToString());
			// A one-letter first name gets a full stop.
			Assert.Equal("F.", article.Authors.Single().FirstName);
			Assert.Equal("10.1000/xyz", article.Doi);
			// rft.subject does not become a keyword.
			Assert.Empty(article.Keywords);
			// The source is spelled "COinS", unlike the class name.
			Assert.Equal("COinS", article.SourceOfBibliographicInformation);

			var contribution = references[1];
			var book = references[2];
			Assert.Same(ReferenceType.Contribution, contribution.ReferenceType);
			Assert.Same(book, contribution.ParentReference);
			Assert.Equal("Stories", book.Title);
			Assert.Equal("978-3-16-148410-0", book.Isbn.ToString());
			// A year that is no plain date keeps its text as given.
			Assert.Equal("ca. 1970", book.Year);
			// "pp. 10-20" loses its prefix.
			Assert.Equal("10-20", contribution.PageRange.ToString());
			Assert.Equal("Lem", contribution.Authors.Single().LastName);
			// The "(Hrsg.)" suffix makes this person an editor of the book, so the contribution is
			// left with one author.
			Assert.Equal("Guin", book.Editors.Single().LastName);
		}
	}
}
