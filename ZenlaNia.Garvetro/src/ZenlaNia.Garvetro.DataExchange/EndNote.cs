using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The built-in transformer of the import from EndNote, which the transformer list offers beside
	/// the file transformers.
	/// </summary>
	public class EndNoteImport
	{
		public static Guid Id = new Guid("6A1C2E59-3D47-4F0B-9E62-1B8D5F7C4A90");

		/// <summary>
		/// Built on first use of Transformer and then shared; Lazy's default mode runs the factory
		/// only once, even when threads race for it.
		/// </summary>
		static readonly Lazy<Transformer> _transformer = new Lazy<Transformer>(() =>
		{
			var transformer = new Transformer { Id = Id, Name = "EndNote", RecordLayout = new RecordLayout { Format = ImportRecordFormat.Application } };
			transformer.FileImportSettings = new TransformerFileImportSettings();
			transformer.FileImportSettings.HelpContext = new TransformerHelpContext { HelpContextEx = HelpContext.ImportWizardEndNote };
			return transformer;
		});

		public static Transformer Transformer => _transformer.Value;
	}

	/// <summary>
	/// The built-in transformer of the export to EndNote: EndNote's tagged text (.enw), a record a reference.
	/// </summary>
	public class EndNoteExport
	{
		public static Guid Id = new Guid("B3E07D21-8C5A-4E96-A4F1-2D6C9E0B7F35");

		static readonly Lazy<Transformer> _transformer = new Lazy<Transformer>(() =>
		{
			var transformer = new Transformer { Id = Id, Name = "EndNote", RecordLayout = new RecordLayout { Format = ImportRecordFormat.Application, Encoding = "65001" } };
			transformer.FileExportSettings = new TransformerFileExportSettings();
			transformer.FileExportSettings.HelpContext = new TransformerHelpContext { HelpContextEx = HelpContext.ExportWizardEndNote };
			return transformer;
		});

		public static Transformer Transformer => _transformer.Value;

		/// <summary>
		/// Edited books and collected works both export as Edited Book; a reference type missing
		/// from this map is written as Generic.
		/// </summary>
		static readonly Dictionary<ReferenceType, string> Types = new Dictionary<ReferenceType, string> { { ReferenceType.Book, "Book" }, { ReferenceType.BookEdited, "Edited Book" }, { ReferenceType.CollectedWorks, "Edited Book" },
			{ ReferenceType.Contribution, "Book Section" }, { ReferenceType.JournalArticle, "Journal Article" }, { ReferenceType.NewspaperArticle, "Newspaper Article" }, { ReferenceType.ConferenceProceedings, "Conference Proceedings" },
			{ ReferenceType.Thesis, "Thesis" }, { ReferenceType.Patent, "Patent" }, { ReferenceType.InternetDocument, "Web Page" }, { ReferenceType.UnpublishedWork, "Unpublished Work" } };

		/// <summary>The reference's record ("%0 Book", then a tagged line a field it has, a contribution's book fields from its parent), each line ended by newLine.</summary>
		public static string CreateRecord(Reference reference, string newLine)
		{
			var parent = reference.ParentReference;
			string type;
			var lines = new List<string> { "%0 " + (Types.TryGetValue(reference.ReferenceType, out type) ? type : "Generic") };
			lines.AddRange(reference.Authors.Select(person => "%A " + person.FullName));
			// The reference's own editors win; only when it has none does the parent's list stand
			// in, so a contribution without editors shows its book's editors. Publishers below
			// follow the same rule.
			lines.AddRange((reference.Editors.Any() || parent == null ? reference.Editors : parent.Editors).Select(person => "%E " + person.FullName));
			// A line is kept only if, trimmed, it is longer than its two-character tag: a null
			// parent title gives "%B ", which trims to "%B" and is dropped. The ISBN falls back to
			// the parent's when the reference's own is null or empty.
			foreach (var field in new[]
			{
				"%T " + reference.Title, "%B " + parent?.Title, "%J " + reference.Periodical?.Name,
				"%D " + (string.IsNullOrEmpty(reference.YearResolved) ? parent?.YearResolved : reference.YearResolved),
				"%I " + string.Join("; ", (reference.Publishers.Any() || parent == null ? reference.Publishers : parent.Publishers).Select(publisher => publisher.Name)),
				"%C " + (string.IsNullOrEmpty(reference.PlaceOfPublication) ? parent?.PlaceOfPublication : reference.PlaceOfPublication),
				"%7 " + reference.Edition, "%V " + reference.Volume, "%N " + reference.Number, "%P " + reference.PageRange?.ToString(),
				"%@ " + (reference.Isbn?.ToString() is string isbn && isbn.Length > 0 ? isbn : parent?.Isbn?.ToString()), "%R " + reference.Doi, "%U " + reference.OnlineAddress,
			})
				if (field.Trim().Length > 2) lines.Add(field.Trim());
			// The final newLine ends the last line too, so records written one after another stay
			// apart.
			return string.Join(newLine, lines) + newLine;
		}
	}

	/// <summary>
	/// The built-in transformer of the export to BibTeX (.bib), for TeX publications.
	/// </summary>
	public class BibTeXExport
	{
		public static Guid Id = new Guid("5F6A2C14-9E3B-4D78-A1C5-3B8E7D2F9A46");

		static readonly Lazy<Transformer> _transformer = new Lazy<Transformer>(() =>
		{
			var transformer = new Transformer { Id = Id, Name = "BibTeX", FileName = "BibTeX.GarvetroTX", BuiltIn = true, RecordLayout = new RecordLayout { Format = ImportRecordFormat.TeX, Encoding = "65001" } };
			transformer.FileExportSettings = new TransformerFileExportSettings();
			transformer.FileExportSettings.HelpContext = new TransformerHelpContext { HelpContextEx = HelpContext.ExportWizardBibTeX };
			transformer.BibTeXExportSettings = new BibTeXExportSettings { PlaceCapitalLettersInBraces = true };
			return transformer;
		});

		public static Transformer Transformer => _transformer.Value;
	}
}
