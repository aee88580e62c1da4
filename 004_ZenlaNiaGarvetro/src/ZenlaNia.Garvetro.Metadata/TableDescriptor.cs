using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>A column of a project table and the .NET type of its values.</summary>
	public interface ITableFieldDescriptor
	{
		string FieldName { get; }

		Type DataType { get; }

		TableDescriptor Table { get; }
	}

	/// <summary>
	/// An entity table of the project database (the SQLite project schema, CreateSQLiteProject)
	/// with its columns.
	/// </summary>
	public sealed class TableDescriptor
	{
		/// <summary>The id, creation and modification columns that every table starts with.</summary>
		static readonly Func<TableDescriptor, ITableFieldDescriptor>[] BaseFields =
		{
			F("ID", typeof(Guid)),
			F("CreatedBy", typeof(string)),
			F("CreatedByUserId", typeof(string)),
			F("CreatedOn", typeof(DateTime?)),
			F("ModifiedBy", typeof(string)),
			F("ModifiedByUserId", typeof(string)),
			F("ModifiedOn", typeof(DateTime?))
		};

		readonly List<ITableFieldDescriptor> _fields;

		TableDescriptor(string tableName, params Func<TableDescriptor, ITableFieldDescriptor>[] fields)
		{
			TableName = tableName;
			_fields = BaseFields.Concat(fields).Select(field => field(this)).ToList();
		}

		public string TableName { get; }

		/// <summary>The columns; with <paramref name="includeBaseFields"/> also the id, creation and modification columns.</summary>
		public IEnumerable<ITableFieldDescriptor> GetTableFieldDescriptors(bool includeBaseFields)
		{
			return includeBaseFields ? _fields : _fields.Skip(BaseFields.Length);
		}

		public override string ToString() => TableName;

		static Func<TableDescriptor, ITableFieldDescriptor> F(string fieldName, Type dataType) => table => new TableFieldDescriptor(table, fieldName, dataType);

		sealed class TableFieldDescriptor : ITableFieldDescriptor
		{
			public TableFieldDescriptor(TableDescriptor table, string fieldName, Type dataType)
			{
				Table = table;
				FieldName = fieldName;
				DataType = dataType;
			}

			public string FieldName { get; }
			public Type DataType { get; }
			public TableDescriptor Table { get; }
			public override string ToString() => Table.TableName + "." + FieldName;
		}

		public static readonly TableDescriptor Annotation = new TableDescriptor("Annotation",
			F("LocationID", typeof(Guid)),
			F("Notes", typeof(string)),
			F("OriginalColor", typeof(string)),
			F("Quads", typeof(string)),
			F("Visible", typeof(bool)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Category = new TableDescriptor("Category",
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("StaticIDs", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor EntityLink = new TableDescriptor("EntityLink",
			F("Indication", typeof(string)),
			F("Notes", typeof(string)),
			F("Source", typeof(string)),
			F("SourceType", typeof(string)),
			F("SourceID", typeof(Guid?)),
			F("SourceData", typeof(string)),
			F("Target", typeof(string)),
			F("TargetType", typeof(string)),
			F("TargetID", typeof(Guid?)),
			F("TargetData", typeof(string)),
			F("RelationType", typeof(short?)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Group = new TableDescriptor("Group",
			F("DisplayType", typeof(int)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor ImportGroup = new TableDescriptor("ImportGroup",
			F("ImportGroupType", typeof(int)),
			F("Notes", typeof(string)),
			F("Source", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Keyword = new TableDescriptor("Keyword",
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor KnowledgeItem = new TableDescriptor("KnowledgeItem",
			F("Address", typeof(string)),
			F("AddressInfo", typeof(int?)),
			F("CoreStatement", typeof(string)),
			F("CoreStatementUpdateType", typeof(int)),
			F("ImageDescription", typeof(string)),
			F("KnowledgeItemType", typeof(int)),
			F("Notes", typeof(string)),
			F("PageRange", typeof(string)),
			F("QuotationIndex", typeof(int?)),
			F("QuotationType", typeof(int)),
			F("ReferenceID", typeof(Guid?)),
			F("Relevance", typeof(int)),
			F("StaticIDs", typeof(string)),
			F("Text", typeof(string)),
			F("TextFormatted", typeof(string)),
			F("TextComplexity", typeof(byte)),
			F("TextSourceTextFormat", typeof(int)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Library = new TableDescriptor("Library",
			F("Abbreviation", typeof(string)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Priority", typeof(int?)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Location = new TableDescriptor("Location",
			F("Address", typeof(string)),
			F("AddressInfo", typeof(int?)),
			F("CallNumber", typeof(string)),
			F("FullTextExtractionResult", typeof(string)),
			F("LibraryID", typeof(Guid?)),
			F("LocationType", typeof(int)),
			F("MirrorsReferencePropertyId", typeof(string)),
			F("Notes", typeof(string)),
			F("PreviewBehaviour", typeof(int?)),
			F("ReferenceID", typeof(Guid?)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Periodical = new TableDescriptor("Periodical",
			F("ISSN", typeof(string)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("StandardAbbreviation", typeof(string)),
			F("UserAbbreviation1", typeof(string)),
			F("UserAbbreviation2", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Person = new TableDescriptor("Person",
			F("Abbreviation", typeof(string)),
			F("FirstName", typeof(string)),
			F("LastName", typeof(string)),
			F("LastNameForSorting", typeof(string)),
			F("MiddleName", typeof(string)),
			F("Notes", typeof(string)),
			F("Prefix", typeof(string)),
			F("Protected", typeof(bool)),
			F("Sex", typeof(int)),
			F("Suffix", typeof(string)),
			F("Title", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Publisher = new TableDescriptor("Publisher",
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Reference = new TableDescriptor("Reference",
			F("Abstract", typeof(string)),
			F("AbstractFormatted", typeof(string)),
			F("AbstractComplexity", typeof(byte)),
			F("AbstractSourceTextFormat", typeof(int)),
			F("AccessDate", typeof(string)),
			F("Additions", typeof(string)),
			F("Affiliation", typeof(string)),
			F("ArxivID", typeof(string)),
			F("BibTeXKey", typeof(string)),
			F("CitationKey", typeof(string)),
			F("CitationKeyUpdateType", typeof(int)),
			F("CoverPath", typeof(string)),
			F("CustomField1", typeof(string)),
			F("CustomField2", typeof(string)),
			F("CustomField3", typeof(string)),
			F("CustomField4", typeof(string)),
			F("CustomField5", typeof(string)),
			F("CustomField6", typeof(string)),
			F("CustomField7", typeof(string)),
			F("CustomField8", typeof(string)),
			F("CustomField9", typeof(string)),
			F("Date", typeof(string)),
			F("Date2", typeof(string)),
			F("DOI", typeof(string)),
			F("Edition", typeof(string)),
			F("eISBN", typeof(string)),
			F("Evaluation", typeof(string)),
			F("EvaluationFormatted", typeof(string)),
			F("EvaluationComplexity", typeof(byte)),
			F("EvaluationSourceTextFormat", typeof(int)),
			F("HasLabel1", typeof(bool)),
			F("HasLabel2", typeof(bool)),
			F("IEEEID", typeof(string)),
			F("ISBN", typeof(string)),
			F("Language", typeof(string)),
			F("LanguageCode", typeof(string)),
			F("Notes", typeof(string)),
			F("Number", typeof(string)),
			F("NumberOfVolumes", typeof(string)),
			F("OnlineAddress", typeof(string)),
			F("OriginalCheckedBy", typeof(string)),
			F("OriginalPublication", typeof(string)),
			F("PageCount", typeof(string)),
			F("PageRange", typeof(string)),
			F("ParallelTitle", typeof(string)),
			F("PeriodicalID", typeof(Guid?)),
			F("PlaceOfPublication", typeof(string)),
			F("PMCID", typeof(string)),
			F("Price", typeof(string)),
			F("PublicationType", typeof(string)),
			F("PubMedID", typeof(string)),
			F("Rating", typeof(int)),
			F("ReferenceType", typeof(string)),
			F("SequenceNumber", typeof(int?)),
			F("SeriesTitleID", typeof(Guid?)),
			F("ShortTitle", typeof(string)),
			F("ShortTitleUpdateType", typeof(int)),
			F("SourceOfBibliographicInformation", typeof(string)),
			F("SpecificField1", typeof(string)),
			F("SpecificField2", typeof(string)),
			F("SpecificField3", typeof(string)),
			F("SpecificField4", typeof(string)),
			F("SpecificField5", typeof(string)),
			F("SpecificField6", typeof(string)),
			F("SpecificField7", typeof(string)),
			F("StaticIDs", typeof(string)),
			F("StorageMedium", typeof(string)),
			F("Subtitle", typeof(string)),
			F("SubtitleTagged", typeof(string)),
			F("TableOfContents", typeof(string)),
			F("TableOfContentsFormatted", typeof(string)),
			F("TableOfContentsComplexity", typeof(byte)),
			F("TableOfContentsSourceTextFormat", typeof(int)),
			F("TextLinks", typeof(string)),
			F("Title", typeof(string)),
			F("TitleTagged", typeof(string)),
			F("TitleInOtherLanguages", typeof(string)),
			F("TitleSupplement", typeof(string)),
			F("TitleSupplementTagged", typeof(string)),
			F("TranslatedTitle", typeof(string)),
			F("UniformTitle", typeof(string)),
			F("Volume", typeof(string)),
			F("Year", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor SeriesTitle = new TableDescriptor("SeriesTitle",
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("StandardAbbreviation", typeof(string)),
			F("UserAbbreviation1", typeof(string)),
			F("UserAbbreviation2", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor TaskItem = new TableDescriptor("TaskItem",
			F("DueDate", typeof(DateTime?)),
			F("FileLink", typeof(string)),
			F("Importance", typeof(int)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("ReferenceID", typeof(Guid?)),
			F("State", typeof(int)),
			F("ReservedData", typeof(string)));
	}
}
