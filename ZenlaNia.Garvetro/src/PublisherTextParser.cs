/*
 * Splits text on a regular-expression splitter, ";" by default, into trimmed, non-empty pieces and
 * makes a new Publisher for each.
 */
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro
{
	public static class PublisherTextParser
	{
		public static System.Collections.Generic.List<Publisher> Parse(string publisherText, Project project)
		{
			return Parse(publisherText, ";", project);
		}

		/// <summary>
		/// Unlike KeywordTextParser, pieces are neither matched against the project nor
		/// de-duplicated, so "a; a" gives two publishers.
		/// </summary>
		public static System.Collections.Generic.List<Publisher> Parse(string publisherText, string splitter, Project project)
		{
			var authors = new System.Collections.Generic.List<Publisher>();
			var r = new System.Text.RegularExpressions.Regex(splitter);
			string[] splittedAuthors = r.Split(publisherText);
			foreach (string splittedAuthor in splittedAuthors)
			{
				if (string.IsNullOrEmpty(splittedAuthor.Trim()))
					continue;
				authors.Add(new Publisher(project, splittedAuthor.Trim()));
			}
			return authors;
		}
	}
}
