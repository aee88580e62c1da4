using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.RegularExpressions;

namespace ZenlaNia.Garvetro.Search
{
	/// <summary>
	/// The search options in force; the engine settings hand over their <see cref="QueryEngineSettings"/>
	/// when they are created or loaded. Without settings the options are off.
	/// </summary>
	public static class QueryEngine
	{
		public static QueryEngineSettings Settings { get; set; }

		public static bool MatchCase => Settings?.MatchCase ?? false;

		public static bool MatchEquivalentCharacters => Settings?.MatchEquivalentCharacters ?? false;

		public static bool MatchWholeWord => Settings?.MatchWholeWord ?? false;

		/// <summary>The fields of a reference that a search looks in, in the order of the result groups.</summary>
		static readonly ReferencePropertyDescriptor[] SearchFields =
		{
			ReferencePropertyDescriptor.Title, ReferencePropertyDescriptor.Subtitle, ReferencePropertyDescriptor.TitleSupplement,
			ReferencePropertyDescriptor.Authors, ReferencePropertyDescriptor.Editors, ReferencePropertyDescriptor.Organizations,
			ReferencePropertyDescriptor.Periodical, ReferencePropertyDescriptor.SeriesTitle, ReferencePropertyDescriptor.Publishers,
			ReferencePropertyDescriptor.PlaceOfPublication, ReferencePropertyDescriptor.Year, ReferencePropertyDescriptor.Isbn,
			ReferencePropertyDescriptor.Doi, ReferencePropertyDescriptor.Keywords, ReferencePropertyDescriptor.Categories,
			ReferencePropertyDescriptor.Groups, ReferencePropertyDescriptor.Abstract, ReferencePropertyDescriptor.TableOfContents,
			ReferencePropertyDescriptor.Evaluation, ReferencePropertyDescriptor.Notes
		};

		/// <summary>
		/// Looks for the text in the references' fields, with the options in force (case, whole words, equivalent
		/// characters); one group for each field in which references were found, fields without a find left out.
		/// </summary>
		public static IList<SearchResultGroup> Search(IEnumerable<Reference> references, string text)
		{
			var groups = new List<SearchResultGroup>();
			if (string.IsNullOrWhiteSpace(text) || references == null) return groups;

			var regex = BuildRegex(text);
			var list = references.ToList();
			foreach (var field in SearchFields)
			{
				var found = list.Where(reference => regex.IsMatch(Prepare(field.GetValueAsString(reference)))).ToList();
				if (found.Count != 0) groups.Add(new SearchResultGroup(field, found));
			}
			return groups;
		}

		/// <summary>The text as the options in force look for it (case, whole words, equivalent characters).</summary>
		static Regex BuildRegex(string text)
		{
			var pattern = Regex.Escape(Prepare(text.Trim()));
			if (MatchWholeWord) pattern = @"(?<!\w)" + pattern + @"(?!\w)";
			return new Regex(pattern, MatchCase ? RegexOptions.CultureInvariant : RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
		}

		#region Extended search

		/// <summary>Where the extended search's words end: spaces, AND, OR, parentheses and the colon after a field's name.
		/// A value that holds one of them stands in quotation marks.</summary>
		static readonly Regex Delimiters = new QueryEngineNeedsQuotationsMarksRegex();

		/// <summary>A value that compares: &gt;, &lt;, = or &gt;=, &lt;= before it.</summary>
		static readonly Regex RelationalOperator = new QueryEngineRelationalOperatorRegex();

		/// <summary>Whether a reference meets a part of the query; the fields in which it was found are added to the list.</summary>
		delegate bool Condition(Reference reference, List<ReferencePropertyDescriptor> fields);

		/// <summary>
		/// The extended search: terms "Field:value" (Authors:Mann, Title:"Der Zauberberg", Year:&gt;=1920), or a value that is
		/// looked for in all the fields of the quick search, joined by AND (or a mere space) and OR, grouped in parentheses.
		/// A value with &gt;, &lt;, = (&gt;=, &lt;=) before it is compared with the field's whole value, as a number where both
		/// are numbers. The references that meet the query are grouped by the fields in which they were found.
		/// </summary>
		/// <exception cref="FormatException">The query does not keep to this form, or names no field of a reference.</exception>
		public static IList<SearchResultGroup> ExtendedSearch(IEnumerable<Reference> references, string query)
		{
			var groups = new List<SearchResultGroup>();
			if (string.IsNullOrWhiteSpace(query) || references == null) return groups;

			var tokens = new List<string>();
			foreach (var part in Regex.Split(query, "(\"[^\"]*\")"))
				if (part.Length > 1 && part[0] == '"' && part[part.Length - 1] == '"') tokens.Add(part);
				else tokens.AddRange(Delimiters.Split(part).Where(token => token.Trim().Length != 0));
			var position = 0;
			var condition = ParseOr(tokens, ref position);
			if (position < tokens.Count) throw new FormatException($"\"{tokens[position]}\" stands where no term is expected.");

			foreach (var reference in references)
			{
				var fields = new List<ReferencePropertyDescriptor>();
				if (!condition(reference, fields)) continue;
				foreach (var field in fields.Distinct())
				{
					var group = groups.FirstOrDefault(item => item.Field == field);
					if (group == null) groups.Add(group = new SearchResultGroup(field, new List<Reference>()));
					group.References.Add(reference);
				}
			}
			return groups;
		}

		static Condition ParseOr(List<string> tokens, ref int position)
		{
			var condition = ParseAnd(tokens, ref position);
			while (position < tokens.Count && tokens[position] == "OR")
			{
				position++;
				var left = condition;
				var right = ParseAnd(tokens, ref position);
				// Both sides are asked, so that each names the fields it was found in.
				condition = (reference, fields) => left(reference, fields) | right(reference, fields);
			}
			return condition;
		}

		static Condition ParseAnd(List<string> tokens, ref int position)
		{
			var condition = ParseTerm(tokens, ref position);
			while (position < tokens.Count && tokens[position] != "OR" && tokens[position] != ")")
			{
				if (tokens[position] == "AND") position++;
				var left = condition;
				var right = ParseTerm(tokens, ref position);
				condition = (reference, fields) =>
				{
					var count = fields.Count;
					if (left(reference, fields) && right(reference, fields)) return true;
					fields.RemoveRange(count, fields.Count - count);
					return false;
				};
			}
			return condition;
		}

		static Condition ParseTerm(List<string> tokens, ref int position)
		{
			var token = NextTerm(tokens, ref position);
			if (token == "(")
			{
				var condition = ParseOr(tokens, ref position);
				if (position >= tokens.Count || tokens[position++] != ")") throw new FormatException("A parenthesis is not closed.");
				return condition;
			}

			IList<ReferencePropertyDescriptor> searchFields = SearchFields;
			if (position < tokens.Count && tokens[position] == ":")
			{
				var field = GarvetroPropertyDescriptor.GetPropertyDescriptors(typeof(Reference)).OfType<ReferencePropertyDescriptor>()
					.FirstOrDefault(descriptor => string.Equals(descriptor.PropertyName, token, StringComparison.OrdinalIgnoreCase))
					?? throw new FormatException($"\"{token}\" is no field of a reference.");
				searchFields = new[] { field };
				position++;
				token = NextTerm(tokens, ref position);
				if (token == "(") throw new FormatException($"A value is expected after \"{field.PropertyName}:\".");
			}
			if (token.Length > 1 && token[0] == '"') token = token.Substring(1, token.Length - 2);

			var matches = Matcher(token);
			return (reference, fields) =>
			{
				var found = false;
				foreach (var field in searchFields)
				{
					if (!matches(Prepare(field.GetValueAsString(reference)))) continue;
					fields.Add(field);
					found = true;
				}
				return found;
			};
		}

		static string NextTerm(List<string> tokens, ref int position)
		{
			if (position >= tokens.Count) throw new FormatException("The search ends where a term is expected.");
			var token = tokens[position++];
			if (token == ")" || token == ":" || token == "AND" || token == "OR") throw new FormatException($"\"{token}\" stands where a term is expected.");
			return token;
		}

		/// <summary>Whether a field's text meets the value: it holds the value, or, with a relational operator, compares so.</summary>
		static Func<string, bool> Matcher(string value)
		{
			var match = RelationalOperator.Match(value);
			if (!match.Success) return BuildRegex(value).IsMatch;

			var relation = match.Groups["RelationalOperator1"].Value + match.Groups["RelationalOperator2"].Value;
			var operand = Prepare(match.Groups["Value"].Value.Trim());
			return text =>
			{
				text = text.Trim();
				if (text.Length == 0) return false;
				var comparison = decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var number) && decimal.TryParse(operand, NumberStyles.Number, CultureInfo.InvariantCulture, out var other)
					? number.CompareTo(other)
					: string.Compare(text, operand, MatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
				return relation == ">" ? comparison > 0 : relation == "<" ? comparison < 0 : relation == ">=" ? comparison >= 0 : relation == "<=" ? comparison <= 0 : comparison == 0;
			};
		}

		#endregion

		/// <summary>With equivalent characters on, each source character of the settings' pairs becomes its destination.</summary>
		static string Prepare(string text)
		{
			if (string.IsNullOrEmpty(text) || !MatchEquivalentCharacters) return text ?? string.Empty;
			foreach (var pair in Settings.EquivalentCharacterPairs)
				if (!string.IsNullOrEmpty(pair.Key)) text = text.Replace(pair.Key, pair.Value ?? string.Empty);
			return text;
		}
	}
}
