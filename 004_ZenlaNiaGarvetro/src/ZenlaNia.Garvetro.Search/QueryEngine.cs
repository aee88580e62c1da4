using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Settings;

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

			var pattern = Regex.Escape(Prepare(text.Trim()));
			if (MatchWholeWord) pattern = @"(?<!\w)" + pattern + @"(?!\w)";
			var regex = new Regex(pattern, MatchCase ? RegexOptions.CultureInvariant : RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

			var list = references.ToList();
			foreach (var field in SearchFields)
			{
				var found = list.Where(reference => regex.IsMatch(Prepare(field.GetValueAsString(reference)))).ToList();
				if (found.Count != 0) groups.Add(new SearchResultGroup(field, found));
			}
			return groups;
		}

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
