using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>One field of a BibTeX entry; a field that the entry type requires and the reference leaves empty is missing.</summary>
	public class BibTeXField
	{
		public BibTeXField(string name, string value, bool required)
		{
			Name = name;
			Value = value ?? string.Empty;
			Missing = required && Value.Length == 0;
		}

		public string Name { get; private set; }
		public string Value { get; private set; }
		public bool Missing { get; private set; }
	}

	/// <summary>A reference as a BibTeX entry (@type{key, field = {value}, …}), written with a transformer's BibTeX settings.</summary>
	public class BibTeXEntry
	{
		readonly BibTeXExportSettings _settings;

		internal BibTeXEntry(string entryType, string key, BibTeXExportSettings settings)
		{
			EntryType = entryType;
			Key = key;
			_settings = settings ?? new BibTeXExportSettings();
		}

		public string EntryType { get; private set; }
		public string Key { get; private set; }
		public List<BibTeXField> BibTeXFields { get; } = new List<BibTeXField>();

		/// <summary>A field that the entry type requires is empty.</summary>
		public bool HasMissingFields => BibTeXFields.Any(field => field.Missing);

		/// <summary>The entry's text: one field a line, each line of a field beginning with one space, a missing field empty.</summary>
		public override string ToString()
		{
			var newLine = _settings.UseUnixFormat ? "\n" : "\r\n";
			var open = _settings.FieldDelimiter == BibTeXFieldDelimiter.Quotes ? "\"" : "{";
			var close = _settings.FieldDelimiter == BibTeXFieldDelimiter.Quotes ? "\"" : "}";
			var text = new StringBuilder();
			text.Append('@').Append(EntryType).Append('{').Append(Key).Append(',');
			foreach (var field in BibTeXFields)
			{
				var value = field.Missing ? string.Empty : Encode(field.Name, field.Value);
				text.Append(newLine).Append(' ').Append(field.Name).Append(" = ").Append(field.Missing ? "{" : open).Append(value).Append(field.Missing ? "}" : close).Append(',');
			}
			if (BibTeXFields.Count > 0) text.Length--;
			return text.Append(newLine).Append('}').Append(newLine).ToString();
		}

		string Encode(string name, string value)
		{
			if (_settings.MaxFieldLength > 0 && value.Length > _settings.MaxFieldLength) value = value.Substring(0, _settings.MaxFieldLength);
			if (name == "year" && _settings.YearTwoDigits && value.Length == 4) value = value.Substring(2);
			if (name == "url" || name == "doi") return _settings.UseLaTeXURLPackage && name == "url" ? "\\url{" + value + "}" : value;
			var text = new StringBuilder();
			foreach (var c in value)
			{
				if ("&%$#_".IndexOf(c) >= 0) text.Append('\\').Append(c);
				else if (_settings.UseLaTeXPackage && c > 127) text.Append(ToLaTeX(c));
				else if (_settings.PlaceCapitalLettersInBraces && name == "title" && char.IsUpper(c)) text.Append('{').Append(c).Append('}');
				else text.Append(c);
			}
			return text.ToString();
		}

		static readonly Dictionary<char, string> Accents = new Dictionary<char, string> { { '\u0300', "`" }, { '\u0301', "'" }, { '\u0302', "^" }, { '\u0303', "~" }, { '\u0308', "\"" }, { '\u0327', "c " }, { '\u030C', "v " }, { '\u030A', "r " } };
		static readonly Dictionary<char, string> Letters = new Dictionary<char, string> { { 'ß', "\\ss" }, { 'ø', "\\o" }, { 'Ø', "\\O" }, { 'æ', "\\ae" }, { 'Æ', "\\AE" }, { 'œ', "\\oe" }, { 'Œ', "\\OE" }, { 'ł', "\\l" }, { 'Ł', "\\L" } };

		// ä gives {\"a}; a letter with no LaTeX form stays as it is.
		static string ToLaTeX(char c)
		{
			string letter;
			if (Letters.TryGetValue(c, out letter)) return "{" + letter + "}";
			var decomposed = c.ToString().Normalize(NormalizationForm.FormD);
			string accent;
			if (decomposed.Length == 2 && Accents.TryGetValue(decomposed[1], out accent)) return "{\\" + accent + decomposed[0] + "}";
			return c.ToString();
		}
	}

	/// <summary>Makes the BibTeX entries of references for the BibTeX export transformers.</summary>
	public static class BibTeXHelper
	{
		/// <summary>The reference's entry, with the fields its entry type requires (missing where empty) and those it has.</summary>
		/// <param name="keysWritten">The keys an export has given its references so far; the entry's and its crossref's are added, and a key made for a reference without one avoids them.</param>
		/// <param name="exported">The references the export writes: a crossref names only a book among them.</param>
		public static BibTeXEntry CreateBibTeXEntry(Reference reference, Transformer transformer, IDictionary<Reference, string> keysWritten = null, ICollection<Reference> exported = null)
		{
			var type = reference.ReferenceType;
			string entryType;
			string[] required;
			if (type == ReferenceType.JournalArticle || type == ReferenceType.NewspaperArticle) { entryType = "article"; required = new[] { "author", "title", "journal", "year" }; }
			else if (type == ReferenceType.Book || type == ReferenceType.BookEdited) { entryType = "book"; required = new[] { "title", "publisher", "year" }; }
			else if (type == ReferenceType.Contribution) { entryType = "incollection"; required = new[] { "author", "title", "booktitle", "year" }; }
			else if (type == ReferenceType.ConferenceProceedings) { entryType = "proceedings"; required = new[] { "title", "year" }; }
			else if (type == ReferenceType.Thesis) { entryType = "phdthesis"; required = new[] { "author", "title", "school", "year" }; }
			else { entryType = "misc"; required = new string[0]; }

			var parent = reference.ParentReference;
			var settings = transformer?.BibTeXExportSettings ?? new BibTeXExportSettings();
			var editing = transformer?.FieldEditing ?? new TransformerFieldEditing();
			var fields = new List<KeyValuePair<string, string>>
			{
				Field("author", Persons(reference.Authors, editing.GetPersonTextParserSettings(PersonRole.Author))),
				Field("editor", Persons(reference.Editors.Any() || parent == null ? reference.Editors : parent.Editors, editing.GetPersonTextParserSettings(PersonRole.Editor))),
				Field("title", Merge(Title(reference, settings), settings.MergeTitleFieldsShortTitle ? reference.ShortTitle : null, settings.MergeTitleFieldsShortTitleSeperator)),
				// biblatex has fields of their own for what the title does not take.
				Field("subtitle", settings.UseBibLaTeXPackage && !settings.MergeTitleFieldsTitleSupplement ? reference.Subtitle : null),
				Field("titleaddon", settings.UseBibLaTeXPackage && !settings.MergeTitleFieldsTitleSupplement ? reference.TitleSupplement : null),
				Field("booktitle", parent == null ? null : settings.MergeTitleFieldsParentReference ? Title(parent, settings) : parent.Title),
				Field("booksubtitle", settings.UseBibLaTeXPackage && !(settings.MergeTitleFieldsParentReference && settings.MergeTitleFieldsTitleSupplement) ? parent?.Subtitle : null),
				Field("crossref", settings.UseCrossRefPackage && parent != null && (exported == null || exported.Contains(parent)) ? Key(parent, keysWritten) : null),
				Field("journal", reference.Periodical?.Name),
				Field("school", entryType == "phdthesis" ? Names(reference.Publishers) : null),
				Field("publisher", entryType == "phdthesis" ? null : Names(reference.Publishers.Any() || parent == null ? reference.Publishers : parent.Publishers)),
				Field("address", string.IsNullOrEmpty(reference.PlaceOfPublication) ? parent?.PlaceOfPublication : reference.PlaceOfPublication),
				Field("edition", reference.Edition),
				Field("year", string.IsNullOrEmpty(reference.YearResolved) ? parent?.YearResolved : reference.YearResolved),
				Field("volume", reference.Volume),
				Field("number", reference.Number),
				Field("pages", reference.PageRange?.ToString()),
				Field("isbn", reference.Isbn?.ToString()),
				Field("doi", reference.Doi),
				Field("url", reference.OnlineAddress),
				Field("keywords", settings.ExportTaggedFields ? string.Join(editing.KeywordSplitter, reference.Keywords.Select(keyword => keyword.Name)) : null),
			};
			// BibTeX styles take an editor in place of a book's author.
			var hasAuthor = fields.Any(field => field.Key == "author" && field.Value.Length > 0) || (entryType == "book" && fields.Any(field => field.Key == "editor" && field.Value.Length > 0));

			var key = Key(reference, keysWritten);
			var entry = new BibTeXEntry(entryType, key, transformer?.BibTeXExportSettings);
			foreach (var field in fields)
			{
				var isRequired = required.Contains(field.Key) && !(field.Key == "author" && hasAuthor);
				if (field.Value.Length > 0 || isRequired) entry.BibTeXFields.Add(new BibTeXField(field.Key, field.Value, isRequired));
			}
			if (entryType == "book" && !hasAuthor) entry.BibTeXFields.Insert(0, new BibTeXField("author", string.Empty, true));
			return entry;
		}

		/// <summary>The references in the order an export writes them: with crossref the books follow their chapters (BibTeX resolves a crossref only to an entry after the one that names it), the order kept otherwise.</summary>
		public static List<Reference> InExportOrder(IEnumerable<Reference> references, BibTeXExportSettings settings)
		{
			var exported = references.ToList();
			return settings?.UseCrossRefPackage == true ? exported.OrderBy(reference => exported.Any(other => other.ParentReference == reference)).ToList() : exported;
		}

		/// <summary>The reference's key, else the one the export gave it (a book its chapter's crossref), else one made to avoid the export's keys.</summary>
		static string Key(Reference reference, IDictionary<Reference, string> keysWritten)
		{
			string key;
			if (!string.IsNullOrEmpty(reference.BibTeXKey)) key = reference.BibTeXKey;
			else if (keysWritten == null || !keysWritten.TryGetValue(reference, out key)) key = reference.Project.BibTeXKeyAssistant.GenerateKey(reference, false, keysWritten?.Values);
			if (keysWritten != null) keysWritten[reference] = key;
			return key;
		}

		static KeyValuePair<string, string> Field(string name, string value) => new KeyValuePair<string, string>(name, value?.Trim() ?? string.Empty);

		static string Persons(IEnumerable<Person> persons, PersonTextParserSettings names) => string.Join(names.Splitter, persons.Select(person => string.IsNullOrEmpty(person.FirstName) ? person.LastName : names.Sequence == PersonNameSequence.FirstnameLastname ? person.FirstName + " " + person.LastName : person.LastName + ", " + person.FirstName));

		// The title, with the subtitle and the title supplement after their separator when the settings merge them.
		static string Title(Reference reference, BibTeXExportSettings settings) => settings.MergeTitleFieldsTitleSupplement ? Merge(Merge(reference.Title, reference.Subtitle, settings.MergeTitleFieldsTitleSupplementSeperator), reference.TitleSupplement, settings.MergeTitleFieldsTitleSupplementSeperator) : reference.Title;

		static string Merge(string title, string part, string separator) => string.IsNullOrEmpty(part) ? title : title + separator + part;

		static string Names(IEnumerable<Publisher> publishers) => string.Join(" and ", publishers.Select(publisher => publisher.Name));
	}
}
