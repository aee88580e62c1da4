using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	public enum DataExchangeType
	{
		File,
		Online
	}

	/// <summary>
	/// An export of references to a file with a transformer; an automatic one (a TeX publication's .bib file, in the engine's
	/// DataExchangeProperties) is written again each time its project is saved. The BibTeX settings and the TeX manuscript
	/// apply to a BibTeX export.
	/// </summary>
	public class FileExportDataExchangeProperty : DataExchangeProperty, IExportDataExchangeProperty
	{
		public string FileName { get; set; }

		public bool AutoExport { get; set; }

		public ReferenceSelection ReferenceSelection { get; set; }

		/// <summary>The TeX manuscript whose cited keys pick the references; empty for none.</summary>
		public string TeXSourceFileName { get; set; }

		public BibTeXExportSettings BibTeXExportSettings { get; set; }

		public override TransformerType TransformerType => TransformerType.FileExport;

		public override DataExchangeProperty Clone()
		{
			var clone = (FileExportDataExchangeProperty)MemberwiseClone();
			clone.BibTeXExportSettings = BibTeXExportSettings?.Clone();
			return clone;
		}

		protected override void LoadDetails(XmlReader r)
		{
		}
	}
}
