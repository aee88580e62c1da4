using System;
using System.Linq;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	public enum BibTeXFieldDelimiter
	{
		Braces,
		Quotes
	}

	/// <summary>
	/// How a BibTeX export transformer writes its entries. The user's quick choices (the project's current export settings)
	/// can be laid over a transformer's own ones for a while (<see cref="ApplyTemorarySettings"/>) and taken off again.
	/// </summary>
	public class BibTeXExportSettings
	{
		BibTeXExportSettings _saved;

		/// <summary>Field values stand in {…} or in "…".</summary>
		public BibTeXFieldDelimiter FieldDelimiter { get; set; }

		/// <summary>Capital letters of titles stand in braces, so that BibTeX styles keep them.</summary>
		public bool PlaceCapitalLettersInBraces { get; set; }

		/// <summary>Letters outside ASCII are written as LaTeX commands (e.g. {\"a}), for documents without a Unicode input encoding.</summary>
		public bool UseLaTeXPackage { get; set; }

		/// <summary>Web addresses are written as \url{…} (LaTeX url package).</summary>
		public bool UseLaTeXURLPackage { get; set; }

		/// <summary>Lines end with LF instead of CR LF.</summary>
		public bool UseUnixFormat { get; set; }

		/// <summary>Field values are cut to this length; -1 for no limit.</summary>
		public int MaxFieldLength { get; set; } = -1;

		/// <summary>The year is written with its last two digits.</summary>
		public bool YearTwoDigits { get; set; }

		/// <summary>The title takes the title supplement, the short title or the parent reference's title, each after its separator.</summary>
		public bool MergeTitleFieldsTitleSupplement { get; set; }
		public string MergeTitleFieldsTitleSupplementSeperator { get; set; } = string.Empty;
		public bool MergeTitleFieldsShortTitle { get; set; }
		public string MergeTitleFieldsShortTitleSeperator { get; set; } = string.Empty;
		public bool MergeTitleFieldsParentReference { get; set; }

		/// <summary>Entries are written for biblatex (date, journaltitle) rather than BibTeX.</summary>
		public bool UseBibLaTeXPackage { get; set; }

		/// <summary>A contribution's book becomes an entry of its own, named by crossref.</summary>
		public bool UseCrossRefPackage { get; set; }

		/// <summary>The project's keywords of a reference are written as its keywords field.</summary>
		public bool ExportTaggedFields { get; set; }

		public BibTeXExportSettings Clone()
		{
			var clone = (BibTeXExportSettings)MemberwiseClone();
			clone._saved = null;
			return clone;
		}

		public bool HasTemorarySettings => _saved != null;

		/// <summary>Lays the other settings' values over these until <see cref="ResetTemporarySettings"/>.</summary>
		public void ApplyTemorarySettings(BibTeXExportSettings settings)
		{
			if (settings == null || settings == this) return;
			if (_saved == null) _saved = Clone();
			CopyFrom(settings);
		}

		public void ResetTemporarySettings()
		{
			if (_saved == null) return;
			CopyFrom(_saved);
			_saved = null;
		}

		void CopyFrom(BibTeXExportSettings settings)
		{
			FieldDelimiter = settings.FieldDelimiter;
			PlaceCapitalLettersInBraces = settings.PlaceCapitalLettersInBraces;
			UseLaTeXPackage = settings.UseLaTeXPackage;
			UseLaTeXURLPackage = settings.UseLaTeXURLPackage;
			UseUnixFormat = settings.UseUnixFormat;
			MaxFieldLength = settings.MaxFieldLength;
			YearTwoDigits = settings.YearTwoDigits;
			MergeTitleFieldsTitleSupplement = settings.MergeTitleFieldsTitleSupplement;
			MergeTitleFieldsTitleSupplementSeperator = settings.MergeTitleFieldsTitleSupplementSeperator;
			MergeTitleFieldsShortTitle = settings.MergeTitleFieldsShortTitle;
			MergeTitleFieldsShortTitleSeperator = settings.MergeTitleFieldsShortTitleSeperator;
			MergeTitleFieldsParentReference = settings.MergeTitleFieldsParentReference;
			UseBibLaTeXPackage = settings.UseBibLaTeXPackage;
			UseCrossRefPackage = settings.UseCrossRefPackage;
			ExportTaggedFields = settings.ExportTaggedFields;
		}

		/// <summary>Written into the transformer's file as a BibTeXExportSettings element, one attribute a setting.</summary>
		internal void Save(XmlWriter writer)
		{
			writer.WriteStartElement("BibTeXExportSettings");
			foreach (var property in GetType().GetProperties().Where(property => property.CanWrite))
				writer.WriteAttributeString(property.Name, Convert.ToString(property.GetValue(this), System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		internal static BibTeXExportSettings Load(XmlReader reader)
		{
			var settings = new BibTeXExportSettings();
			reader.Read();
			foreach (var property in settings.GetType().GetProperties().Where(property => property.CanWrite))
			{
				var value = reader.GetAttribute(property.Name);
				if (value == null) continue;
				property.SetValue(settings, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, value) : Convert.ChangeType(value, property.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
			}
			return settings;
		}
	}
}
