using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// How the entities of one type are kept in one table of a project database: ID, the creation
	/// and modification columns, the columns named after the fields of the entity's value data
	/// (matched ignoring case) and the columns that point at other entities. Shared by
	/// <see cref="ProjectLoader"/> and <see cref="DesktopDatabaseSaver"/>.
	/// </summary>
	sealed class EntityTable
	{
		/// <summary>Columns whose value-data field has another name.</summary>
		static readonly Dictionary<string, string> FieldAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			["StaticIDs"] = "StaticIds"
		};

		/// <summary>
		/// Handled by the switches in TryGetColumnValue and SetColumnValue ahead of special columns
		/// and value-data fields. GetWritableColumns accepts them for every table.
		/// </summary>
		static readonly string[] BaseColumns = { "ID", "CreatedBy", "CreatedOn", "ModifiedBy", "ModifiedOn" };

		readonly FieldInfo _valueDataField;
		/// <summary>
		/// Keyed ignoring case, like the base-column switch and the value-data field lookup, so a
		/// column's spelling in the database need not match.
		/// </summary>
		readonly Dictionary<string, ColumnAccess> _specialColumns = new Dictionary<string, ColumnAccess>(StringComparer.OrdinalIgnoreCase);

		EntityTable(string tableName, Type entityType, Func<Project, Guid, GarvetroEntity> create, Action<GarvetroEntity> attach)
		{
			TableName = tableName;
			EntityType = entityType;
			Create = create;
			Attach = attach;
			// A private _valueData is found only when entityType itself declares it; a private one
			// on a base class is not returned. When null, only base and special columns are
			// mapped.
			_valueDataField = entityType.GetField("_valueData", BindingFlags.Instance | BindingFlags.NonPublic);
		}

		public string TableName { get; }

		public Type EntityType { get; }

		/// <summary>A new, unbound entity of the table with the stored id.</summary>
		public Func<Project, Guid, GarvetroEntity> Create { get; }

		/// <summary>Puts a loaded entity into its project (collection or owner).</summary>
		public Action<GarvetroEntity> Attach { get; }

		EntityTable Special(string column, Func<GarvetroEntity, object> get, Action<GarvetroEntity, object, Func<Guid, GarvetroEntity>> set)
		{
			// A second registration of a column replaces the first. Returns this so the table list
			// can chain calls.
			_specialColumns[column] = new ColumnAccess(get, set);
			return this;
		}

		/// <summary>
		/// A formatted text of a reference (abstract, evaluation, table of contents) in its columns:
		/// the plain text, the RTF (…Formatted) and the format it was given in (…SourceTextFormat).
		/// </summary>
		EntityTable Text(string column, Func<Reference, ReferenceText> text)
		{
			// For example, Text("Abstract", …) maps Abstract, AbstractFormatted and
			// AbstractSourceTextFormat. Empty text is stored as NULL, and Convert.ToString turns a
			// loaded NULL back into an empty string. The SourceTextFormat column is written from
			// the entity; loading it sets nothing.
			return Special(column, entity => NullIfEmpty(text((Reference)entity)._valueData.Text),
					(entity, value, find) => text((Reference)entity)._valueData.Text = Convert.ToString(value))
				.Special(column + "Formatted", entity => NullIfEmpty(text((Reference)entity)._valueData.TextRtf),
					(entity, value, find) => text((Reference)entity)._valueData.TextRtf = Convert.ToString(value))
				.Special(column + "SourceTextFormat", entity => (int)text((Reference)entity).TextSourceTextFormat, (entity, value, find) => { });
		}

		static object NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;

		/// <summary>The value to store in <paramref name="column"/>; false when the table map does not know the column.</summary>
		public bool TryGetColumnValue(GarvetroEntity entity, string column, out object value)
		{
			value = null;
			// Upper-invariant so the base columns match in any case; a null column throws
			// NullReferenceException.
			switch (column.ToUpperInvariant())
			{
				case "ID": value = entity.Id; return true;
				case "CREATEDBY": value = entity._createdBy; return true;
				case "CREATEDON": value = entity._createdOn; return true;
				case "MODIFIEDBY": value = entity._modifiedBy; return true;
				case "MODIFIEDON": value = entity._modifiedOn; return true;
			}

			if (_specialColumns.TryGetValue(column, out var access))
			{
				// A special getter's null is stored as DBNull.Value.
				value = access.Get(entity) ?? DBNull.Value;
				return true;
			}

			var field = GetDataField(column);
			if (field == null) return false;
			value = ToDbValue(field.GetValue(_valueDataField.GetValue(entity)));
			return true;
		}

		/// <summary>Sets a loaded value; columns the map does not know are ignored.</summary>
		public void SetColumnValue(GarvetroEntity entity, string column, object value, Func<Guid, GarvetroEntity> findEntity)
		{
			// DBNull becomes null before any mapping, so no setter ever sees DBNull.
			if (value == DBNull.Value) value = null;
			switch (column.ToUpperInvariant())
			{
				// The id is not set here; the entity was given it by Create.
				case "ID": return;
				// A NULL creator or modifier becomes an empty string; a NULL date leaves the
				// current value.
				case "CREATEDBY": entity._createdBy = value as string ?? string.Empty; return;
				case "CREATEDON": if (value != null) entity._createdOn = Convert.ToDateTime(value); return;
				case "MODIFIEDBY": entity._modifiedBy = value as string ?? string.Empty; return;
				case "MODIFIEDON": if (value != null) entity._modifiedOn = Convert.ToDateTime(value); return;
			}

			if (_specialColumns.TryGetValue(column, out var access))
			{
				access.Set(entity, value, findEntity);
				return;
			}

			var field = GetDataField(column);
			// A NULL value leaves the value-data field as it is, and a column with no matching
			// field is ignored.
			if (field == null || value == null) return;
			field.SetValue(_valueDataField.GetValue(entity), FromDbValue(value, field.FieldType));
		}

		/// <summary>The stored columns of this table that the map fills (from the table's own column list).</summary>
		public IEnumerable<string> GetWritableColumns(IEnumerable<string> tableColumns)
		{
			// Filters the table's real columns, so a column the map knows but the table lacks is
			// never written.
			return tableColumns.Where(column => BaseColumns.Contains(column, StringComparer.OrdinalIgnoreCase)
				|| _specialColumns.ContainsKey(column)
				|| GetDataField(column) != null);
		}

		FieldInfo GetDataField(string column)
		{
			if (_valueDataField == null) return null;
			var name = FieldAliases.TryGetValue(column, out var alias) ? alias : column;
			// Only public instance fields of the value-data type are matched, ignoring case;
			// properties are not.
			return _valueDataField.FieldType.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
		}

		static object ToDbValue(object value)
		{
			switch (value)
			{
				case null: return DBNull.Value;
				// Enums are stored as their int value, a List<Guid> as JSON array text, and an
				// empty page range or linked resource as NULL.
				case Enum enumValue: return Convert.ToInt32(enumValue);
				case List<Guid> ids: return JsonConvert.SerializeObject(ids);
				case PageRange pageRange: return string.IsNullOrEmpty(pageRange.OriginalString) ? (object)DBNull.Value : pageRange.OriginalString;
				case LinkedResource linkedResource: return LinkedResource.IsNullOrEmpty(linkedResource) ? (object)DBNull.Value : linkedResource.ToString();
				default: return value;
			}
		}

		static object FromDbValue(object value, Type type)
		{
			// The order matters: string, enum and the special types come before the Nullable
			// check. A JSON null gives an empty list. Anything else goes through
			// Convert.ChangeType to the underlying type, so a stored long 1 loads into a bool
			// field as true and into an int? field as 1.
			if (type == typeof(string)) return Convert.ToString(value);
			if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt32(value));
			if (type == typeof(LinkedResource)) return (LinkedResource)Convert.ToString(value);
			if (type == typeof(PageRange)) return PageRange.Empty.Update(Convert.ToString(value));
			var underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null && underlying.IsEnum) return Enum.ToObject(underlying, Convert.ToInt32(value));
			if (type == typeof(List<Guid>)) return JsonConvert.DeserializeObject<List<Guid>>(Convert.ToString(value)) ?? new List<Guid>();
			return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
		}

		static Guid? ToGuid(object value)
		{
			switch (value)
			{
				case null: return null;
				case Guid guid: return guid;
				// Sixteen bytes use the Guid(byte[]) byte order; arrays of other lengths, and text
				// that is not a GUID, give null.
				case byte[] bytes when bytes.Length == 16: return new Guid(bytes);
				default: return Guid.TryParse(Convert.ToString(value), out var parsed) ? parsed : (Guid?)null;
			}
		}

		/// <summary>
		/// DBNull counts as null, so a NULL id column yields no Guid.
		/// </summary>
		internal static Guid? GetGuid(object value) => ToGuid(value == DBNull.Value ? null : value);

		sealed class ColumnAccess
		{
			public ColumnAccess(Func<GarvetroEntity, object> get, Action<GarvetroEntity, object, Func<Guid, GarvetroEntity>> set)
			{
				Get = get;
				Set = set;
			}

			public Func<GarvetroEntity, object> Get { get; }
			public Action<GarvetroEntity, object, Func<Guid, GarvetroEntity>> Set { get; }
		}

		#region The tables

		/// <summary>
		/// The entity tables in the order in which they are loaded and inserted: an entity comes
		/// after the entities its columns point at.
		/// </summary>
		public static readonly EntityTable[] All =
		{
			new EntityTable("Category", typeof(Category), (project, id) => new Category(project, id, false), entity => { }),
			new EntityTable("Group", typeof(Group), (project, id) => new Group(project, id, false), entity => entity.Project.Groups.Add((Group)entity)),
			new EntityTable("Keyword", typeof(Keyword), (project, id) => new Keyword(project, id, false), entity => entity.Project.Keywords.Add((Keyword)entity)),
			new EntityTable("Library", typeof(Library), (project, id) => new Library(project, id, false), entity => entity.Project.Libraries.Add((Library)entity)),
			new EntityTable("Periodical", typeof(Periodical), (project, id) => new Periodical(project, id, false), entity => entity.Project.Periodicals.Add((Periodical)entity)),
			new EntityTable("Person", typeof(Person), (project, id) => new Person(project, id, false), entity => entity.Project.Persons.Add((Person)entity)),
			new EntityTable("Publisher", typeof(Publisher), (project, id) => new Publisher(project, id, false), entity => entity.Project.Publishers.Add((Publisher)entity)),
			new EntityTable("SeriesTitle", typeof(SeriesTitle), (project, id) => new SeriesTitle(project, id, false), entity => entity.Project.SeriesTitles.Add((SeriesTitle)entity)),
			new EntityTable("Reference", typeof(Reference), (project, id) => new Reference(project, id, false), entity => entity.Project.References.Add((Reference)entity))
				.Special("ReferenceType", entity => ((Reference)entity)._referenceType?.ToString(),
					(entity, value, find) => ((Reference)entity)._referenceType = value == null ? ReferenceType.Unknown : ReferenceType.GetReferenceType(Convert.ToString(value)))
				.Special("PeriodicalID", entity => ((Reference)entity)._periodical?.Id,
					(entity, value, find) => ((Reference)entity)._periodical = GetGuid(value) is Guid id ? find(id) as Periodical : null)
				.Special("SeriesTitleID", entity => ((Reference)entity)._seriesTitle?.Id,
					(entity, value, find) => ((Reference)entity)._seriesTitle = GetGuid(value) is Guid id ? find(id) as SeriesTitle : null)
				.Special("Affiliation", entity => NullIfEmpty(((Reference)entity)._affiliation), (entity, value, find) => ((Reference)entity)._affiliation = value as string)
				.Text("Abstract", reference => reference._abstract)
				.Text("Evaluation", reference => reference._evaluation)
				.Text("TableOfContents", reference => reference._tableOfContents),
			new EntityTable("KnowledgeItem", typeof(KnowledgeItem), (project, id) => new KnowledgeItem(project, id, false),
				entity =>
				{
					var knowledgeItem = (KnowledgeItem)entity;
					// Attached to its reference only when ReferenceID found a bound one. Otherwise
					// the link is dropped and the item is kept at project level. Location,
					// Annotation and TaskItem follow the same rule.
					if (knowledgeItem._reference != null && knowledgeItem._reference.IsBound) knowledgeItem._reference.Quotations.Add(knowledgeItem);
					else
					{
						knowledgeItem._reference = null;
						entity.Project.AllKnowledgeItems.Add(knowledgeItem);
					}
				})
				.Special("ReferenceID", entity => ((KnowledgeItem)entity)._reference?.Id,
					(entity, value, find) => ((KnowledgeItem)entity)._reference = GetGuid(value) is Guid id ? find(id) as Reference : null)
				.Special("TextFormatted", entity => NullIfEmpty(((KnowledgeItem)entity)._valueData.TextRtf),
					(entity, value, find) => ((KnowledgeItem)entity)._valueData.TextRtf = Convert.ToString(value))
				.Special("TextSourceTextFormat", entity => (int)((KnowledgeItem)entity).TextSourceTextFormat, (entity, value, find) => { }),
			new EntityTable("Location", typeof(Location), (project, id) => new Location(project, id, false),
				entity =>
				{
					var location = (Location)entity;
					if (location._reference != null && location._reference.IsBound) location._reference.Locations.Add(location);
					else
					{
						location._reference = null;
						entity.Project.AllLocations.Add(location);
					}
				})
				.Special("ReferenceID", entity => ((Location)entity)._reference?.Id,
					(entity, value, find) => ((Location)entity)._reference = GetGuid(value) is Guid id ? find(id) as Reference : null)
				.Special("LibraryID", entity => ((Location)entity)._library?.Id,
					(entity, value, find) => ((Location)entity)._library = GetGuid(value) is Guid id ? find(id) as Library : null),
			new EntityTable("Annotation", typeof(Annotation), (project, id) => new Annotation(project, id, false),
				entity =>
				{
					var annotation = (Annotation)entity;
					// Annotations go into the location's _annotations field directly, not through
					// a public list.
					if (annotation._location != null && annotation._location.IsBound) annotation._location._annotations.Add(annotation);
					else
					{
						annotation._location = null;
						entity.Project.AllAnnotations.Add(annotation);
					}
				})
				.Special("LocationID", entity => ((Annotation)entity)._location?.Id,
					(entity, value, find) => ((Annotation)entity)._location = GetGuid(value) is Guid id ? find(id) as Location : null),
			new EntityTable("TaskItem", typeof(TaskItem), (project, id) => new TaskItem(project, id, false),
				entity =>
				{
					var task = (TaskItem)entity;
					if (task._reference != null && task._reference.IsBound) task._reference.Tasks.Add(task);
					else
					{
						task._reference = null;
						entity.Project.AllTaskItems.Add(task);
					}
				})
				.Special("ReferenceID", entity => ((TaskItem)entity)._reference?.Id,
					(entity, value, find) => ((TaskItem)entity)._reference = GetGuid(value) is Guid id ? find(id) as Reference : null),
			new EntityTable("ImportGroup", typeof(ImportGroup), (project, id) => new ImportGroup(project, id, false), entity => entity.Project.ImportGroups.Add((ImportGroup)entity)),
			// An entity link's ends are stored as id and entity name (and both as "id:name"); the
			// loaded link finds them when it is initialized, after every other table is loaded.
			new EntityTable("EntityLink", typeof(EntityLink), (project, id) => new EntityLink(project, id, false),
				entity =>
				{
					var link = (EntityLink)entity;
					link.EndInitialize();
					entity.Project.EntityLinks.Add(link);
				})
				.Special("SourceID", entity => ((EntityLink)entity)._source?.Id ?? ((EntityLink)entity)._dataContractSourceId,
					(entity, value, find) => ((EntityLink)entity)._dataContractSourceId = GetGuid(value))
				.Special("SourceType", entity => ((EntityLink)entity)._source?.GetType().Name ?? ((EntityLink)entity)._dataContractSourceTypeName,
					(entity, value, find) => ((EntityLink)entity)._dataContractSourceTypeName = value as string)
				.Special("Source", entity => ((EntityLink)entity)._source is IGarvetroEntity source ? source.Id + ":" + source.GetType().Name : null, (entity, value, find) => { })
				.Special("TargetID", entity => ((EntityLink)entity)._target?.Id ?? ((EntityLink)entity)._dataContractTargetId,
					(entity, value, find) => ((EntityLink)entity)._dataContractTargetId = GetGuid(value))
				.Special("TargetType", entity => ((EntityLink)entity)._target?.GetType().Name ?? ((EntityLink)entity)._dataContractTargetTypeName,
					(entity, value, find) => ((EntityLink)entity)._dataContractTargetTypeName = value as string)
				.Special("Target", entity => ((EntityLink)entity)._target is IGarvetroEntity target ? target.Id + ":" + target.GetType().Name : null, (entity, value, find) => { })
		};

		/// <summary>
		/// Matches the exact runtime type: an entity of a subclass of a listed type finds no table
		/// and gives null.
		/// </summary>
		public static EntityTable ForEntity(GarvetroEntity entity) => All.FirstOrDefault(table => table.EntityType == entity.GetType());

		/// <summary>
		/// Ignores case; an unknown name gives null.
		/// </summary>
		public static EntityTable ForTable(string tableName) => All.FirstOrDefault(table => string.Equals(table.TableName, tableName, StringComparison.OrdinalIgnoreCase));

		#endregion
	}

	/// <summary>
	/// A table that links an owner entity to the entities of one of its lists (a reference's
	/// authors, a knowledge item's keywords...), in list order where the table has an index.
	/// </summary>
	sealed class LinkTable
	{
		LinkTable(string tableName, Type ownerType, string ownerColumn, string itemColumn, string indexColumn, Func<GarvetroEntity, IEnumerable<GarvetroEntity>> items, Action<GarvetroEntity, GarvetroEntity> add)
		{
			TableName = tableName;
			OwnerType = ownerType;
			OwnerColumn = ownerColumn;
			ItemColumn = itemColumn;
			IndexColumn = indexColumn;
			Items = items;
			Add = add;
		}

		public string TableName { get; }
		public Type OwnerType { get; }
		public string OwnerColumn { get; }
		public string ItemColumn { get; }
		/// <summary>Null where the table keeps no order.</summary>
		public string IndexColumn { get; }
		public Func<GarvetroEntity, IEnumerable<GarvetroEntity>> Items { get; }
		public Action<GarvetroEntity, GarvetroEntity> Add { get; }

		static LinkTable ReferencePersons(string tableName, Func<Reference, ParentedKeyedGarvetroEntityCollection<Person, Reference>> list)
		{
			// Person lists keep their order in an Index column; items that are not a Person are
			// skipped.
			return new LinkTable(tableName, typeof(Reference), "ReferenceID", "PersonID", "Index",
				owner => list((Reference)owner), (owner, item) => { if (item is Person person) list((Reference)owner).Add(person); });
		}

		/// <summary>
		/// In ReferenceReference the owner is the child reference and the item is its parent. A
		/// reference yields at most one row, and loading another row replaces the parent.
		/// </summary>
		public static readonly LinkTable[] All =
		{
			ReferencePersons("ReferenceAuthor", reference => reference._authors),
			ReferencePersons("ReferenceCollaborator", reference => reference._collaborators),
			ReferencePersons("ReferenceEditor", reference => reference._editors),
			ReferencePersons("ReferenceOrganization", reference => reference._organizations),
			ReferencePersons("ReferenceOthersInvolved", reference => reference._othersInvolved),
			ReferencePersons("ReferenceTranslator", reference => reference._translators),
			new LinkTable("ReferencePublisher", typeof(Reference), "ReferenceID", "PublisherID", "Index",
				owner => ((Reference)owner)._publishers, (owner, item) => { if (item is Publisher publisher) ((Reference)owner)._publishers.Add(publisher); }),
			new LinkTable("ReferenceKeyword", typeof(Reference), "ReferenceID", "KeywordID", null,
				owner => ((Reference)owner)._keywords, (owner, item) => { if (item is Keyword keyword) ((Reference)owner)._keywords.Add(keyword); }),
			new LinkTable("ReferenceGroup", typeof(Reference), "ReferenceID", "GroupID", null,
				owner => ((Reference)owner)._groups, (owner, item) => { if (item is Group group) ((Reference)owner)._groups.Add(group); }),
			new LinkTable("ReferenceCategory", typeof(Reference), "ReferenceID", "CategoryID", null,
				owner => ((Reference)owner)._categories, (owner, item) => { if (item is Category category) ((Reference)owner)._categories.Add(category); }),
			new LinkTable("ReferenceReference", typeof(Reference), "ChildReferenceID", "ParentReferenceID", null,
				owner => ((Reference)owner)._parentReference == null ? Enumerable.Empty<GarvetroEntity>() : new GarvetroEntity[] { ((Reference)owner)._parentReference },
				(owner, item) => { if (item is Reference parent) ((Reference)owner)._parentReference = parent; }),
			new LinkTable("KnowledgeItemCategory", typeof(KnowledgeItem), "KnowledgeItemID", "CategoryID", null,
				owner => ((KnowledgeItem)owner)._categories, (owner, item) => { if (item is Category category) ((KnowledgeItem)owner)._categories.Add(category); }),
			new LinkTable("KnowledgeItemGroup", typeof(KnowledgeItem), "KnowledgeItemID", "GroupID", null,
				owner => ((KnowledgeItem)owner)._groups, (owner, item) => { if (item is Group group) ((KnowledgeItem)owner)._groups.Add(group); }),
			new LinkTable("KnowledgeItemKeyword", typeof(KnowledgeItem), "KnowledgeItemID", "KeywordID", null,
				owner => ((KnowledgeItem)owner)._keywords, (owner, item) => { if (item is Keyword keyword) ((KnowledgeItem)owner)._keywords.Add(keyword); }),
			new LinkTable("ImportGroupReference", typeof(ImportGroup), "ImportGroupID", "ReferenceID", null,
				owner => ((ImportGroup)owner).References, (owner, item) => { if (item is Reference reference) ((ImportGroup)owner).References.Add(reference); }),
			new LinkTable("SeriesTitleEditor", typeof(SeriesTitle), "SeriesTitleID", "PersonID", "Index",
				owner => ((SeriesTitle)owner)._editors, (owner, item) => { if (item is Person person) ((SeriesTitle)owner)._editors.Add(person); })
		};

		/// <summary>
		/// Ignores case; an unknown name gives null.
		/// </summary>
		public static LinkTable ForTable(string tableName) => All.FirstOrDefault(table => string.Equals(table.TableName, tableName, StringComparison.OrdinalIgnoreCase));
	}
}
