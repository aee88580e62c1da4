using System;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	/// <summary>Builds the automatic short title of a reference: "Author Year – Title".</summary>
	public static class ShortTitleHelper
	{
		/// <summary>The first <paramref name="words"/> words of the text, with an ellipsis (…) when more follow.</summary>
		public static string Shorten(string text, int words)
		{
			var parts = (text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			return parts.Length <= words ? string.Join(" ", parts) : string.Join(" ", parts.Take(words)) + "\u2026";
		}

		/// <summary>
		/// The last names of up to two authors (else editors, else organizations; "et al." for more), the year resolved
		/// (the year, else the date's year, else the parent's) and the title (or the subtitle), joined by " – " where present.
		/// </summary>
		public static string BuildShortTitle(Reference reference)
		{
			var persons = (reference.Authors.Any() ? reference.Authors : reference.Editors.Any() ? reference.Editors : reference.Organizations).ToList();
			var names = persons.Count == 0 ? string.Empty
				: persons.Count <= 2 ? string.Join(", ", persons.Select(NameOf))
				: NameOf(persons[0]) + " et al.";

			var year = YearResolvedHelper.BuildYearResolved(reference, false, Reference.YearResolvedFilter);

			var title = string.IsNullOrEmpty(reference.Title) ? reference.Subtitle : reference.Title;

			var head = string.Join(" ", new[] { names, year }.Where(part => !string.IsNullOrEmpty(part)));
			return string.Join(" – ", new[] { head, title }.Where(part => !string.IsNullOrEmpty(part)));
		}

		static string NameOf(Person person) => string.IsNullOrEmpty(person.LastName) ? person.FullName : person.LastName;
	}
}
