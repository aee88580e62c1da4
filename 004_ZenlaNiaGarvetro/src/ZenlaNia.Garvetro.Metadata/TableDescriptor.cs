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

		/// <summary>The value a new row gets where none is given: the default of a non-nullable value type, else null.</summary>
		object DefaultValue { get; }
	}

	/// <summary>The tables of a project database: entity tables and the link tables between entities.</summary>
	public enum TableDescriptorId
	{
		Annotation,
		Category,
		CategoryCategory,
		EntityLink,
		Group,
		ImportGroup,
		ImportGroupReference,
		Keyword,
		KnowledgeItem,
		KnowledgeItemCategory,
		KnowledgeItemGroup,
		KnowledgeItemKeyword,
		Library,
		Location,
		Periodical,
		Person,
		Publisher,
		Reference,
		ReferenceAuthor,
		ReferenceCategory,
		ReferenceCollaborator,
		ReferenceEditor,
		ReferenceGroup,
		ReferenceKeyword,
		ReferenceOrganization,
		ReferenceOthersInvolved,
		ReferencePublisher,
		ReferenceReference,
		ReferenceTranslator,
		SeriesTitle,
		SeriesTitleEditor,
		TaskItem
	}

	/// <summary>
	/// A table of the project database (the SQLite project schema, CreateSQLiteProject) with its
	/// columns: an entity table, or a link table (parent column, child column, index if any) that
	/// stores list properties of its owner entity.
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
		readonly int _baseFieldCount;
		/// <summary>Link tables: the entity whose list properties the table stores, and those properties.</summary>
		readonly string _ownerEntityName;
		readonly string[] _ownerPropertyNames;

		TableDescriptor(TableDescriptorId tableName, params Func<TableDescriptor, ITableFieldDescriptor>[] fields)
		{
			TableName = tableName;
			_baseFieldCount = BaseFields.Length;
			_fields = BaseFields.Concat(fields).Select(field => field(this)).ToList();
		}

		TableDescriptor(TableDescriptorId tableName, string ownerEntityName, string[] ownerPropertyNames, params Func<TableDescriptor, ITableFieldDescriptor>[] fields)
		{
			TableName = tableName;
			_ownerEntityName = ownerEntityName;
			_ownerPropertyNames = ownerPropertyNames;
			_fields = fields.Select(field => field(this)).ToList();
		}

		public TableDescriptorId TableName { get; }

		/// <summary>The name of the table's rows in the plural, as the exchange XML and the entity resources name them (Categories, ReferenceAuthors).</summary>
		public string TableNamePlural
		{
			get
			{
				var name = TableName.ToString();
				if (name.EndsWith("y", StringComparison.Ordinal)) return name.Substring(0, name.Length - 1) + "ies";
				return name.EndsWith("s", StringComparison.Ordinal) || name.EndsWith("Involved", StringComparison.Ordinal) ? name : name + "s";
			}
		}

		/// <summary>The table's share (percent) of copying a whole project table by table: an equal share each.</summary>
		public int ProgressWeigh => 100 / GetTableDescriptors().Count();

		/// <summary>The columns; with <paramref name="includeBaseFields"/> also the id, creation and modification columns.</summary>
		public IEnumerable<ITableFieldDescriptor> GetTableFieldDescriptors(bool includeBaseFields)
		{
			return includeBaseFields ? _fields : _fields.Skip(_baseFieldCount);
		}

		/// <summary>
		/// The columns of the table's rows in the exchange XML, in XML order (ID first; link tables:
		/// parent, child, index). The project tables have no computed or surrogate key columns, so
		/// <paramref name="onlyStoredFields"/> and <paramref name="removePrimaryKeyFields"/> leave every column in.
		/// </summary>
		public IEnumerable<ITableFieldDescriptor> GetCloudDbXmlTableFieldDescriptors(bool onlyStoredFields, bool removePrimaryKeyFields)
		{
			return _fields;
		}

		/// <summary>The link tables that store the list properties of this table's entity (written with a new entity).</summary>
		public IEnumerable<TableDescriptor> GetDependentTables()
		{
			return GetTableDescriptors().Where(table => table._ownerEntityName == TableName.ToString());
		}

		/// <summary>The link table that stores <paramref name="property"/>; null for a property kept in its entity's own table.</summary>
		public static TableDescriptor GetDependentTable(IGarvetroPropertyDescriptor property)
		{
			return GetTableDescriptors().FirstOrDefault(table => table._ownerEntityName == property.EntityType.Name && table._ownerPropertyNames.Contains(property.Name));
		}

		/// <summary>All tables, each after the tables its rows point at (the order of inserting a whole project).</summary>
		public static IEnumerable<TableDescriptor> GetTableDescriptors()
		{
			return new[]
			{
				Category, CategoryCategory, Group, Keyword, Library, Periodical, Person, Publisher, SeriesTitle, SeriesTitleEditor,
				Reference, ReferenceAuthor, ReferenceCategory, ReferenceCollaborator, ReferenceEditor, ReferenceGroup, ReferenceKeyword,
				ReferenceOrganization, ReferenceOthersInvolved, ReferencePublisher, ReferenceReference, ReferenceTranslator,
				ImportGroup, ImportGroupReference, KnowledgeItem, KnowledgeItemCategory, KnowledgeItemGroup, KnowledgeItemKeyword,
				Location, Annotation, TaskItem, EntityLink
			};
		}

		/// <summary>The columns that a subset reads, in the order of <c>DbCommandHelper.GetSelectStatementFromFieldDescriptors</c>.</summary>
		public static IEnumerable<ITableFieldDescriptor> GetSubsetTableFieldDescriptors(Garvetro.Persistence.CloudProjectSubset subset)
		{
			var tableName = (TableDescriptorId)Enum.Parse(typeof(TableDescriptorId), Garvetro.Persistence.DbCommandHelper.GetTableName(subset));
			return GetTableDescriptors().Single(table => table.TableName == tableName).GetTableFieldDescriptors(true);
		}

		public override string ToString() => TableName.ToString();

		static Func<TableDescriptor, ITableFieldDescriptor> F(string fieldName, Type dataType) => table => new TableFieldDescriptor(table, fieldName, dataType);

		static TableDescriptor Link(TableDescriptorId tableName, string ownerEntityName, string[] ownerPropertyNames, string parentField, string childField, string indexField = null)
		{
			var fields = new List<Func<TableDescriptor, ITableFieldDescriptor>> { F(parentField, typeof(Guid?)), F(childField, typeof(Guid?)) };
			if (indexField != null) fields.Add(F(indexField, typeof(int)));
			return new TableDescriptor(tableName, ownerEntityName, ownerPropertyNames, fields.ToArray());
		}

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
			public object DefaultValue => DataType.IsValueType && Nullable.GetUnderlyingType(DataType) == null ? Activator.CreateInstance(DataType) : null;
			public override string ToString() => Table.TableName + "." + FieldName;
		}

		public static readonly TableDescriptor Annotation = new TableDescriptor(TableDescriptorId.Annotation,
			F("LocationID", typeof(Guid)),
			F("Notes", typeof(string)),
			F("OriginalColor", typeof(string)),
			F("Quads", typeof(string)),
			F("Visible", typeof(bool)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Category = new TableDescriptor(TableDescriptorId.Category,
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("StaticIDs", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor EntityLink = new TableDescriptor(TableDescriptorId.EntityLink,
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

		public static readonly TableDescriptor Group = new TableDescriptor(TableDescriptorId.Group,
			F("DisplayType", typeof(int)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor ImportGroup = new TableDescriptor(TableDescriptorId.ImportGroup,
			F("ImportGroupType", typeof(int)),
			F("Notes", typeof(string)),
			F("Source", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Keyword = new TableDescriptor(TableDescriptorId.Keyword,
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor KnowledgeItem = new TableDescriptor(TableDescriptorId.KnowledgeItem,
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

		public static readonly TableDescriptor Library = new TableDescriptor(TableDescriptorId.Library,
			F("Abbreviation", typeof(string)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Priority", typeof(int?)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Location = new TableDescriptor(TableDescriptorId.Location,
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

		public static readonly TableDescriptor Periodical = new TableDescriptor(TableDescriptorId.Periodical,
			F("ISSN", typeof(string)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("StandardAbbreviation", typeof(string)),
			F("UserAbbreviation1", typeof(string)),
			F("UserAbbreviation2", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Person = new TableDescriptor(TableDescriptorId.Person,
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

		public static readonly TableDescriptor Publisher = new TableDescriptor(TableDescriptorId.Publisher,
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor Reference = new TableDescriptor(TableDescriptorId.Reference,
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

		public static readonly TableDescriptor SeriesTitle = new TableDescriptor(TableDescriptorId.SeriesTitle,
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("Protected", typeof(bool)),
			F("StandardAbbreviation", typeof(string)),
			F("UserAbbreviation1", typeof(string)),
			F("UserAbbreviation2", typeof(string)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor TaskItem = new TableDescriptor(TableDescriptorId.TaskItem,
			F("DueDate", typeof(DateTime?)),
			F("FileLink", typeof(string)),
			F("Importance", typeof(int)),
			F("Name", typeof(string)),
			F("Notes", typeof(string)),
			F("ReferenceID", typeof(Guid?)),
			F("State", typeof(int)),
			F("ReservedData", typeof(string)));

		public static readonly TableDescriptor CategoryCategory = Link(TableDescriptorId.CategoryCategory, "Category", new[] { "Parent", "Index" }, "ParentCategoryID", "SubcategoryID", "Index");
		public static readonly TableDescriptor ImportGroupReference = Link(TableDescriptorId.ImportGroupReference, "ImportGroup", new[] { "References" }, "ImportGroupID", "ReferenceID");
		public static readonly TableDescriptor KnowledgeItemCategory = Link(TableDescriptorId.KnowledgeItemCategory, "Category", new[] { "KnowledgeItems" }, "CategoryID", "KnowledgeItemID", "KnowledgeItemIndex");
		public static readonly TableDescriptor KnowledgeItemGroup = Link(TableDescriptorId.KnowledgeItemGroup, "KnowledgeItem", new[] { "Groups" }, "KnowledgeItemID", "GroupID");
		public static readonly TableDescriptor KnowledgeItemKeyword = Link(TableDescriptorId.KnowledgeItemKeyword, "Keyword", new[] { "KnowledgeItems" }, "KeywordID", "KnowledgeItemID", "KnowledgeItemIndex");
		public static readonly TableDescriptor ReferenceAuthor = Link(TableDescriptorId.ReferenceAuthor, "Reference", new[] { "Authors" }, "ReferenceID", "PersonID", "Index");
		public static readonly TableDescriptor ReferenceCategory = Link(TableDescriptorId.ReferenceCategory, "Reference", new[] { "Categories" }, "ReferenceID", "CategoryID");
		public static readonly TableDescriptor ReferenceCollaborator = Link(TableDescriptorId.ReferenceCollaborator, "Reference", new[] { "Collaborators" }, "ReferenceID", "PersonID", "Index");
		public static readonly TableDescriptor ReferenceEditor = Link(TableDescriptorId.ReferenceEditor, "Reference", new[] { "Editors" }, "ReferenceID", "PersonID", "Index");
		public static readonly TableDescriptor ReferenceGroup = Link(TableDescriptorId.ReferenceGroup, "Reference", new[] { "Groups" }, "ReferenceID", "GroupID");
		public static readonly TableDescriptor ReferenceKeyword = Link(TableDescriptorId.ReferenceKeyword, "Reference", new[] { "Keywords" }, "ReferenceID", "KeywordID");
		public static readonly TableDescriptor ReferenceOrganization = Link(TableDescriptorId.ReferenceOrganization, "Reference", new[] { "Organizations" }, "ReferenceID", "PersonID", "Index");
		public static readonly TableDescriptor ReferenceOthersInvolved = Link(TableDescriptorId.ReferenceOthersInvolved, "Reference", new[] { "OthersInvolved" }, "ReferenceID", "PersonID", "Index");
		public static readonly TableDescriptor ReferencePublisher = Link(TableDescriptorId.ReferencePublisher, "Reference", new[] { "Publishers" }, "ReferenceID", "PublisherID", "Index");
		public static readonly TableDescriptor ReferenceReference = Link(TableDescriptorId.ReferenceReference, "Reference", new[] { "ParentReference" }, "ParentReferenceID", "ChildReferenceID");
		public static readonly TableDescriptor ReferenceTranslator = Link(TableDescriptorId.ReferenceTranslator, "Reference", new[] { "Translators" }, "ReferenceID", "PersonID", "Index");
		public static readonly TableDescriptor SeriesTitleEditor = Link(TableDescriptorId.SeriesTitleEditor, "SeriesTitle", new[] { "Editors" }, "SeriesTitleID", "PersonID", "Index");
	}
}
