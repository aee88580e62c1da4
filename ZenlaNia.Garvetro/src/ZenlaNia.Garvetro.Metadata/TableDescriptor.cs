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
		/// <summary>The types of the columns that are not text, by the names the column lists below give them.</summary>
		static readonly Dictionary<string, Type> ColumnTypes = new Dictionary<string, Type>
		{
			["Guid"] = typeof(Guid), ["Guid?"] = typeof(Guid?), ["int"] = typeof(int), ["int?"] = typeof(int?), ["bool"] = typeof(bool),
			["byte"] = typeof(byte), ["short?"] = typeof(short?), ["DateTime?"] = typeof(DateTime?)
		};

		/// <summary>The id, creation and modification columns that every table starts with.</summary>
		static readonly Func<TableDescriptor, ITableFieldDescriptor>[] BaseFields = Columns("ID:Guid CreatedBy CreatedByUserId CreatedOn:DateTime? ModifiedBy ModifiedByUserId ModifiedOn:DateTime?");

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

		/// <summary>An entity table: its columns after the base columns, as "Name Notes Visible:bool ..." (text where no type follows), and ReservedData.</summary>
		TableDescriptor(TableDescriptorId tableName, string columns) : this(tableName, Columns(columns + " ReservedData")) { }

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

		static Func<TableDescriptor, ITableFieldDescriptor>[] Columns(string columns)
		{
			return columns.Split(' ').Select(column => column.Split(':')).Select(column => F(column[0], column.Length == 1 ? typeof(string) : ColumnTypes[column[1]])).ToArray();
		}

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

		public static readonly TableDescriptor Annotation = new TableDescriptor(TableDescriptorId.Annotation, "LocationID:Guid Notes OriginalColor Quads Visible:bool");

		public static readonly TableDescriptor Category = new TableDescriptor(TableDescriptorId.Category, "Name Notes StaticIDs");

		public static readonly TableDescriptor EntityLink = new TableDescriptor(TableDescriptorId.EntityLink, "Indication Notes Source SourceType SourceID:Guid? SourceData Target TargetType TargetID:Guid? TargetData " +
			"RelationType:short?");

		public static readonly TableDescriptor Group = new TableDescriptor(TableDescriptorId.Group, "DisplayType:int Name Notes");

		public static readonly TableDescriptor ImportGroup = new TableDescriptor(TableDescriptorId.ImportGroup, "ImportGroupType:int Notes Source");

		public static readonly TableDescriptor Keyword = new TableDescriptor(TableDescriptorId.Keyword, "Name Notes Protected:bool");

		public static readonly TableDescriptor KnowledgeItem = new TableDescriptor(TableDescriptorId.KnowledgeItem, "Address AddressInfo:int? CoreStatement CoreStatementUpdateType:int ImageDescription KnowledgeItemType:int " +
			"Notes PageRange QuotationIndex:int? QuotationType:int ReferenceID:Guid? Relevance:int StaticIDs Text " +
			"TextFormatted TextComplexity:byte TextSourceTextFormat:int");

		public static readonly TableDescriptor Library = new TableDescriptor(TableDescriptorId.Library, "Abbreviation Name Notes Priority:int?");

		public static readonly TableDescriptor Location = new TableDescriptor(TableDescriptorId.Location, "Address AddressInfo:int? CallNumber FullTextExtractionResult LibraryID:Guid? LocationType:int " +
			"MirrorsReferencePropertyId Notes PreviewBehaviour:int? ReferenceID:Guid?");

		public static readonly TableDescriptor Periodical = new TableDescriptor(TableDescriptorId.Periodical, "ISSN Name Notes Protected:bool StandardAbbreviation UserAbbreviation1 UserAbbreviation2");

		public static readonly TableDescriptor Person = new TableDescriptor(TableDescriptorId.Person, "Abbreviation FirstName LastName LastNameForSorting MiddleName Notes Prefix Protected:bool Sex:int Suffix Title");

		public static readonly TableDescriptor Publisher = new TableDescriptor(TableDescriptorId.Publisher, "Name Notes Protected:bool");

		public static readonly TableDescriptor Reference = new TableDescriptor(TableDescriptorId.Reference, "Abstract AbstractFormatted AbstractComplexity:byte AbstractSourceTextFormat:int AccessDate Additions " +
			"Affiliation ArxivID BibTeXKey CitationKey CitationKeyUpdateType:int CoverPath CustomField1 CustomField2 " +
			"CustomField3 CustomField4 CustomField5 CustomField6 CustomField7 CustomField8 CustomField9 Date Date2 DOI " +
			"Edition eISBN Evaluation EvaluationFormatted EvaluationComplexity:byte EvaluationSourceTextFormat:int " +
			"HasLabel1:bool HasLabel2:bool IEEEID ISBN Language LanguageCode Notes Number NumberOfVolumes OnlineAddress " +
			"OriginalCheckedBy OriginalPublication PageCount PageRange ParallelTitle PeriodicalID:Guid? PlaceOfPublication " +
			"PMCID Price PublicationType PubMedID Rating:int ReferenceType SequenceNumber:int? SeriesTitleID:Guid? " +
			"ShortTitle ShortTitleUpdateType:int SourceOfBibliographicInformation SpecificField1 SpecificField2 " +
			"SpecificField3 SpecificField4 SpecificField5 SpecificField6 SpecificField7 StaticIDs StorageMedium Subtitle " +
			"SubtitleTagged TableOfContents TableOfContentsFormatted TableOfContentsComplexity:byte " +
			"TableOfContentsSourceTextFormat:int TextLinks Title TitleTagged TitleInOtherLanguages TitleSupplement " +
			"TitleSupplementTagged TranslatedTitle UniformTitle Volume Year");

		public static readonly TableDescriptor SeriesTitle = new TableDescriptor(TableDescriptorId.SeriesTitle, "Name Notes Protected:bool StandardAbbreviation UserAbbreviation1 UserAbbreviation2");

		public static readonly TableDescriptor TaskItem = new TableDescriptor(TableDescriptorId.TaskItem, "DueDate:DateTime? FileLink Importance:int Name Notes ReferenceID:Guid? State:int");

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
