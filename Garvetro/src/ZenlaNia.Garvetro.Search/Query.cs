using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Search
{
	/// <summary>The kinds of term a search query holds.</summary>
	public enum QueryType
	{
		TextQuery
	}

	/// <summary>A search term as the user typed it; a term written as /.../ is a regular expression.</summary>
	public class SearchTerm
	{
		public SearchTerm(string originalString)
		{
			OriginalString = originalString ?? string.Empty;
		}

		public string OriginalString { get; }

		/// <summary>A regular expression (/.../), kept as typed rather than parsed into words.</summary>
		public bool IsUnparsedRegex => OriginalString.Length > 1 && OriginalString.StartsWith("/") && OriginalString.EndsWith("/");
	}

	/// <summary>One term of a query and where it is looked for.</summary>
	public abstract class TermQuery
	{
		protected TermQuery(SearchTerm term, bool inFullText)
		{
			Term = term;
			InFullText = inFullText;
		}

		public abstract QueryType QueryType { get; }

		public SearchTerm Term { get; }

		/// <summary>Whether the term is looked for in the full text of the attachments.</summary>
		public bool InFullText { get; }

		/// <summary>Whether the term searches the full text of the project's attachments (the PDF view then searches for it too).</summary>
		public bool IsFullTextTermQuery(Project project) => InFullText && project != null;
	}

	/// <summary>A text term.</summary>
	public class TextQuery : TermQuery
	{
		public TextQuery(string text, bool inFullText) : base(new SearchTerm(text), inFullText) { }

		public override QueryType QueryType => QueryType.TextQuery;

		public SearchTerm TextTerm => Term;
	}

	/// <summary>A search: its terms, in the order they were given.</summary>
	public class Query
	{
		readonly List<TermQuery> _termQueries;

		public Query(IEnumerable<TermQuery> termQueries)
		{
			_termQueries = termQueries?.ToList() ?? new List<TermQuery>();
		}

		public IEnumerable<TermQuery> GetTermQueries() => _termQueries;
	}
}
