/*
 * Turns delimited text into a project's Keyword objects, reusing keywords the project already has,
 * and turns a keyword list back into text.
 */
using ZenlaNia.Garvetro.Metadata;
using System.Text;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	public static class KeywordTextParser
	{
		public static System.Collections.Generic.List<Keyword> Parse(string text, Project project)
		{
			return Parse(text, ";", project);
		}

		/// <summary>
		/// splitter is a regular expression, not a literal, so characters such as "." or "|" need
		/// escaping; null or empty falls back to ";". Pieces are trimmed and empty ones skipped. A
		/// match in project.Keywords is used as is, and a new keyword is added only if the result
		/// lacks its key, so "a; b;; a" with no known keywords yields a and b.
		/// </summary>
		public static System.Collections.Generic.List<Keyword> Parse(string text, string splitter, Project project)
		{
			if (string.IsNullOrEmpty(splitter))
				splitter = ";";
			var keywords = new System.Collections.Generic.List<Keyword>();
			var regExp = new System.Text.RegularExpressions.Regex(splitter);
			var splittedKeywords = regExp.Split(text);
			foreach (var splittedKeyword in splittedKeywords)
			{
				var currentKeyword = splittedKeyword.Trim();
				if (string.IsNullOrEmpty(currentKeyword))
					continue;
				var keyword = new Keyword(project, currentKeyword);
				var key = project.Keywords.FindKey(keyword.Key);
				if (key != null)
				{
					keywords.Add(key);
				}
				else
				{
					if (keywords.FindKey(keyword.Key) == null)
					{
						keywords.Add(keyword);
					}
				}

			}
			return keywords;
		}

		public static string Join(System.Collections.Generic.List<Keyword> keywords)
		{
			return Join(keywords, "; ");
		}

		/// <summary>
		/// Appends each non-null keyword's FullName followed by the splitter, then cuts the
		/// trailing splitter: x and y give "x; y; " and then "x; y".
		/// </summary>
		public static string Join(System.Collections.Generic.List<Keyword> keywords, string splitter)
		{
			if (keywords == null || !keywords.Any())
				return string.Empty;
			var sb = new StringBuilder();
			foreach (var keyword in keywords)
			{
				if (keyword != null)
				{
					sb.Append(keyword.FullName);
					sb.Append(splitter);
				}
			}
			var returnValue = sb.ToString();
			return returnValue.Substring(0, returnValue.Length - splitter.Length);
		}
	}
}
