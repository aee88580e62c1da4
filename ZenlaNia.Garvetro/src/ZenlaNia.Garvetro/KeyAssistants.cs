using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Builds the keys by which a reference is cited (BibTeX key, citation key): the first author's (else editor's,
	/// else organization's) last name and the year, made unique in the project by a letter suffix (a, b, ... z, aa, ab ...).
	/// </summary>
	public abstract class ReferenceKeyAssistant
	{
		protected ReferenceKeyAssistant(Project project)
		{
			Project = project;
		}

		public Project Project { get; }

		/// <summary>True if the reference has what the key is built from: a person and a year (or date).</summary>
		public bool CanGenerateKey(Reference reference)
		{
			return !string.IsNullOrEmpty(NameOf(reference)) && !string.IsNullOrEmpty(YearOf(reference));
		}

		/// <summary>A key for the reference that no other reference of the project has.</summary>
		/// <param name="validateCoreFields">Build no key (empty) when <see cref="CanGenerateKey"/> fails.</param>
		/// <param name="keysTaken">Keys to avoid as well (those that an export has already written).</param>
		public string GenerateKey(Reference reference, bool validateCoreFields, System.Collections.Generic.IEnumerable<string> keysTaken = null)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));
			if (validateCoreFields && !CanGenerateKey(reference)) return string.Empty;

			var baseKey = BuildKey(Normalize(NameOf(reference)), Normalize(YearOf(reference)));
			if (string.IsNullOrEmpty(baseKey)) baseKey = Normalize(reference.Title).Split(' ').FirstOrDefault() ?? string.Empty;

			var taken = new System.Collections.Generic.HashSet<string>(
				Project.References.Where(other => !ReferenceEquals(other, reference)).Select(GetExistingKey).Concat(keysTaken ?? Enumerable.Empty<string>()).Where(key => !string.IsNullOrEmpty(key)),
				StringComparer.OrdinalIgnoreCase);
			if (!taken.Contains(baseKey)) return baseKey;
			for (var index = 0; ; index++)
			{
				var key = baseKey + Suffix(index);
				if (!taken.Contains(key)) return key;
			}
		}

		public string GenerateKey(Reference reference) => GenerateKey(reference, false);

		/// <summary>Joins name and year into the key form of the assistant.</summary>
		protected abstract string BuildKey(string name, string year);

		/// <summary>The key the reference has now.</summary>
		protected abstract string GetExistingKey(Reference reference);

		static string NameOf(Reference reference)
		{
			var person = reference.Authors.FirstOrDefault() ?? reference.Editors.FirstOrDefault() ?? reference.Organizations.FirstOrDefault();
			if (person == null) return string.Empty;
			return string.IsNullOrEmpty(person.LastName) ? person.FullName : person.LastName;
		}

		static string YearOf(Reference reference)
		{
			// The year field, else the date's, else the parent reference's (a chapter's book), as the BibTeX year field.
			var year = YearResolvedHelper.BuildYearResolved(reference, false, new System.Text.RegularExpressions.Regex(@"\d{4}"));
			// "12.3.1924" or "1924-03-12": the four-digit year.
			var match = System.Text.RegularExpressions.Regex.Match(year ?? string.Empty, @"\d{4}");
			return match.Success ? match.Value : string.Empty;
		}

		/// <summary>Letters without diacritics, digits and single spaces ("Müller-Lüdenscheidt" → "MullerLudenscheidt").</summary>
		static string Normalize(string text)
		{
			if (string.IsNullOrEmpty(text)) return string.Empty;
			var builder = new StringBuilder();
			foreach (var c in text.Normalize(NormalizationForm.FormD))
			{
				if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) continue;
				if (c < 128 && char.IsLetterOrDigit(c)) builder.Append(c);
				else if (char.IsWhiteSpace(c) && builder.Length > 0 && builder[builder.Length - 1] != ' ') builder.Append(' ');
			}
			return builder.ToString().Trim();
		}

		/// <summary>0 → "a", 25 → "z", 26 → "aa", 27 → "ab" ...</summary>
		static string Suffix(int index)
		{
			var suffix = string.Empty;
			index++;
			while (index > 0)
			{
				index--;
				suffix = (char)('a' + index % 26) + suffix;
				index /= 26;
			}
			return suffix;
		}
	}

	/// <summary>Builds BibTeX keys: "Mann1924".</summary>
	public sealed class BibTeXKeyAssistant : ReferenceKeyAssistant
	{
		internal BibTeXKeyAssistant(Project project) : base(project) { }

		protected override string BuildKey(string name, string year) => name.Replace(" ", string.Empty) + year;

		protected override string GetExistingKey(Reference reference) => reference.BibTeXKey;
	}

	/// <summary>Builds citation keys: "Mann 1924".</summary>
	public sealed class CitationKeyAssistant : ReferenceKeyAssistant
	{
		internal CitationKeyAssistant(Project project) : base(project) { }

		protected override string BuildKey(string name, string year) => string.Join(" ", new[] { name, year }.Where(part => !string.IsNullOrEmpty(part)));

		protected override string GetExistingKey(Reference reference) => reference.CitationKey;
	}
}
