using System.Linq;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// D2: COinS lines (as a web page carries them) imported into references.
	public class COInSTests
	{
		[Fact]
		public void CoinsLinesBecomeReferencesOfTheirGenre()
		{
			using (var project = new Project())
			{
				var text = "Coins: ctx_ver=Z39.88-2004&rft_val_fmt=info%3Aofi%2Ffmt%3Akev%3Amtx%3Abook&rft.genre=book&rft.btitle=Dune&rft.aulast=Herbert&rft.aufirst=Frank&rft.date=1965&rft.place=Philadelphia%2C+New+York&rft.pub=Chilton&rft.isbn=0801950775\n" +
				           "Coins: ctx_ver=Z39.88-2004&rft.genre=article&rft.atitle=Solaris+revisited&rft.jtitle=Science+Fiction+Studies&rft.volume=Vol.+12&rft.spage=5&rft.epage=9&rft.au=Stanis%C5%82aw+Lem\n";

				var references = new COInS().Import(text, project);

				Assert.Equal(2, references.Count);
				var book = references[0];
				Assert.Equal(ReferenceTypeId.Book, book.ReferenceType.ReferenceTypeId);
				Assert.Equal("Dune", book.Title);
				Assert.Equal("Herbert", book.Authors.Single().LastName);
				Assert.Equal("1965", book.Year);
				Assert.Equal("Philadelphia; New York", book.PlaceOfPublication);
				Assert.Equal("Chilton", book.Publishers.Single().Name);

				var article = references[1];
				Assert.Equal(ReferenceTypeId.JournalArticle, article.ReferenceType.ReferenceTypeId);
				Assert.Equal("Science Fiction Studies", article.Periodical.Name);
				Assert.Equal("Lem", article.Authors.Single().LastName);
				Assert.Equal("5-9", article.PageRange.ToString());
			}
		}
	}
}
