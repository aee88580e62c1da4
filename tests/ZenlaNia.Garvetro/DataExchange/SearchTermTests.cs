using Xunit;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// Catalogue queries are built from the search terms by the catalogue's settings.
	public class SearchTermTests
	{
		/// <summary>
		/// The query words for AND, OR and NOT come from the attributes element. Year is a limiter,
		/// and Encoding -1 is passed through as given.
		/// </summary>
		static Transformer Catalogue(string databaseType, int port) => FetcherTests.LoadTransformer(
			"<RecordLayout><Format>Text</Format></RecordLayout><OnlineImportSettings><ServerAddress>http://localhost</ServerAddress>" +
			"<Port>" + port + "</Port><DatabaseType>" + databaseType + "</DatabaseType><QuerySettings><Encoding>-1</Encoding>" +
			"<SearchAttributes and=\"AND\" or=\"OR\" not=\"NOT\"><SearchAttribute type=\"Title\" value=\"WTI\"/>" +
			"<SearchAttribute type=\"Year\" value=\"WYR\" isLimiter=\"true\"/><SearchAttribute type=\"AnyField\" value=\"WRD\"/></SearchAttributes>" +
			"</QuerySettings></OnlineImportSettings>");

		static SearchTermCollection Terms() => new SearchTermCollection
		{
			new SearchTerm { SearchAttributeType = SearchAttributeType.Title, Text = "\"Dune\"" },
			new SearchTerm { SearchAttributeType = SearchAttributeType.Year, Text = "1990" },
			new SearchTerm { SearchAttributeType = SearchAttributeType.Year, Text = "1995" }
		};

		[Fact]
		public void TwoLimitersBecomeOneRangeAndTermQuotesGoInTheWebQuery()
		{
			// Both Year limiters merge into one range, "1990-1995". The quotes typed around "Dune"
			// are kept once, not doubled.
			Assert.Equal("WTI=\"Dune\" AND WYR=\"1990-1995\"", Terms().ToQueryString(Catalogue("Aleph", 80)));
		}

		[Fact]
		public void PicaTermsAreNumberedAndOtherPortsGetAPrefixQuery()
		{
			var terms = new SearchTermCollection
			{
				new SearchTerm { SearchAttributeType = SearchAttributeType.Title, Text = "Dune" },
				new SearchTerm { SearchAttributeType = SearchAttributeType.AnyField, Text = "Herbert", Operator = SearchTermOperator.Or }
			};

			// PICA numbers each term from 0. The first action is SRCH, and Or becomes "%2B", the
			// URL-encoded "+".
			Assert.Equal("&ACT0=SRCH&IKT0=WTI&TRM0=Dune&ACT1=%2B&IKT1=WRD&TRM1=Herbert", terms.ToQueryString(Catalogue("PICA", 80)));
			// On port 210 an unknown database type gets a prefix query, with the operator written
			// before both operands.
			Assert.Equal("@or @attr WTI \"Dune\" @attr WRD \"Herbert\"", terms.ToQueryString(Catalogue("Unknown", 210)));
		}
	}
}
