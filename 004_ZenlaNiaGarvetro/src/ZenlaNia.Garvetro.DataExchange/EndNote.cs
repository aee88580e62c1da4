using System;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The built-in transformer of the import from EndNote, which the transformer list offers beside
	/// the file transformers.
	/// </summary>
	public class EndNoteImport
	{
		public static Guid Id = new Guid("6A1C2E59-3D47-4F0B-9E62-1B8D5F7C4A90");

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
	/// The built-in transformer of the export to EndNote.
	/// </summary>
	public class EndNoteExport
	{
		public static Guid Id = new Guid("B3E07D21-8C5A-4E96-A4F1-2D6C9E0B7F35");

		static readonly Lazy<Transformer> _transformer = new Lazy<Transformer>(() =>
		{
			var transformer = new Transformer { Id = Id, Name = "EndNote", RecordLayout = new RecordLayout { Format = ImportRecordFormat.Application } };
			transformer.FileExportSettings = new TransformerFileExportSettings();
			transformer.FileExportSettings.HelpContext = new TransformerHelpContext { HelpContextEx = HelpContext.ExportWizardEndNote };
			return transformer;
		});

		public static Transformer Transformer => _transformer.Value;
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
