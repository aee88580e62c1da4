using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>The program version whose readers a project's XML is written for (kept in the file; the tables are the same).</summary>
	public enum ProjectXmlExportCompatibility
	{
		Garvetro5,
		Garvetro6
	}

	/// <summary>
	/// Writes a project as XML (the offline cache of a cloud project): a data set named GarvetroExchangeData with
	/// its schema, one table per table of the project database, in the order the project is loaded from
	/// (<see cref="DesktopProjectLoader.GetDesktopDbSubsets"/>), holding the same columns and rows as the database would.
	/// </summary>
	public partial class ProjectToXml
	{
		internal const string DataSetName = "GarvetroExchangeData";

		internal static void Write(Project project, Stream stream, ProjectXmlExportCompatibility compatibility)
		{
			var dataSet = new DataSet(DataSetName) { Locale = CultureInfo.InvariantCulture };
			// The compatibility name, e.g. "Garvetro6", is kept as the "Version" extended property
			// and is written into the embedded schema.
			dataSet.ExtendedProperties["Version"] = compatibility.ToString();
			// Every subset gets a table, even one that is neither an entity nor a link table. Such
			// a table stays empty and has no columns, so the file keeps the loader's full table
			// order.
			foreach (var subset in DesktopProjectLoader.GetDesktopDbSubsets())
			{
				var table = dataSet.Tables.Add(DbCommandHelper.GetTableName(subset));
				var entityTable = EntityTable.ForTable(table.TableName);
				var linkTable = LinkTable.ForTable(table.TableName);
				if (entityTable != null) FillEntityTable(project, entityTable, table);
				else if (linkTable != null) FillLinkTable(project, linkTable, table);
			}
			// The schema is embedded so that XmlToProject, which reads with ReadSchema, gets the
			// same column types back.
			dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
		}

		static void FillEntityTable(Project project, EntityTable entityTable, DataTable table)
		{
			var columns = GetColumns(entityTable).ToList();
			// A DataColumn cannot take Nullable<T>, so the underlying type is used and a missing
			// value goes in as DBNull.
			foreach (var column in columns) table.Columns.Add(column.FieldName, Nullable.GetUnderlyingType(column.DataType) ?? column.DataType);
			var isCategory = entityTable.EntityType == typeof(Category);
			if (isCategory)
			{
				// Category rows also carry their parent (DBNull for a category without a parent)
				// and their Index, besides the descriptor columns.
				table.Columns.Add("ParentCategoryID", typeof(Guid));
				table.Columns.Add("Index", typeof(int));
			}

			foreach (var entity in GetEntities(project, entityTable.EntityType))
			{
				var row = table.NewRow();
				foreach (var column in columns)
					row[column.FieldName] = entityTable.TryGetColumnValue(entity, column.FieldName, out var value) ? ToColumnValue(value, table.Columns[column.FieldName].DataType) : DBNull.Value;
				if (isCategory)
				{
					var category = (Category)entity;
					row["ParentCategoryID"] = (object)category.ParentCategory?.Id ?? DBNull.Value;
					row["Index"] = category.Index;
				}
				table.Rows.Add(row);
			}
		}

		/// <summary>The columns of an entity's table (TableDescriptor) that its entities fill.</summary>
		internal static IEnumerable<ITableFieldDescriptor> GetColumns(EntityTable entityTable)
		{
			// Looks for the TableDescriptor among the public static fields whose TableName
			// matches, ignoring case. First throws if there is no match.
			var descriptor = typeof(TableDescriptor).GetFields(BindingFlags.Public | BindingFlags.Static).Select(field => field.GetValue(null)).OfType<TableDescriptor>()
				.First(candidate => string.Equals(candidate.TableName.ToString(), entityTable.TableName, StringComparison.OrdinalIgnoreCase));
			var fields = descriptor.GetTableFieldDescriptors(true).ToList();
			// Only the fields the entity table reports as writable are kept, in descriptor order.
			var writable = new HashSet<string>(entityTable.GetWritableColumns(fields.Select(field => field.FieldName)));
			return fields.Where(field => writable.Contains(field.FieldName));
		}

		static void FillLinkTable(Project project, LinkTable linkTable, DataTable table)
		{
			table.Columns.Add(linkTable.OwnerColumn, typeof(Guid));
			table.Columns.Add(linkTable.ItemColumn, typeof(Guid));
			if (linkTable.IndexColumn != null) table.Columns.Add(linkTable.IndexColumn, typeof(int));
			foreach (var owner in GetEntities(project, linkTable.OwnerType))
			{
				// The position restarts at 0 for each owner, so an owner with three items gives
				// rows indexed 0, 1, 2.
				var index = 0;
				foreach (var item in linkTable.Items(owner))
				{
					var row = table.NewRow();
					row[linkTable.OwnerColumn] = owner.Id;
					row[linkTable.ItemColumn] = item.Id;
					if (linkTable.IndexColumn != null) row[linkTable.IndexColumn] = index++;
					table.Rows.Add(row);
				}
			}
		}

		static IEnumerable<GarvetroEntity> GetEntities(Project project, Type entityType)
		{
			if (entityType == typeof(Category)) return project.AllCategoriesInHierarchy;
			if (entityType == typeof(Group)) return project.Groups;
			if (entityType == typeof(Keyword)) return project.Keywords;
			if (entityType == typeof(Library)) return project.Libraries;
			if (entityType == typeof(Periodical)) return project.Periodicals;
			if (entityType == typeof(Person)) return project.Persons;
			if (entityType == typeof(Publisher)) return project.Publishers;
			if (entityType == typeof(SeriesTitle)) return project.SeriesTitles;
			if (entityType == typeof(Reference)) return project.References;
			if (entityType == typeof(KnowledgeItem)) return project.AllKnowledgeItems;
			if (entityType == typeof(Location)) return project.AllLocations;
			if (entityType == typeof(Annotation)) return project.AllAnnotations;
			// An entity type not listed here yields no rows: its table has columns but stays
			// empty.
			return Enumerable.Empty<GarvetroEntity>();
		}

		static object ToColumnValue(object value, Type columnType)
		{
			// Both null and DBNull become DBNull.
			if (value == null || value == DBNull.Value) return DBNull.Value;
			if (columnType.IsInstanceOfType(value)) return value;
			// Guids go through EntityTable.GetGuid. A null result is stored as DBNull.
			if (columnType == typeof(Guid)) return EntityTable.GetGuid(value) ?? (object)DBNull.Value;
			// Any other mismatch is converted with the invariant culture. Convert.ChangeType
			// throws if no conversion exists.
			return Convert.ChangeType(value, columnType, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Loads a project from the XML that <see cref="ProjectToXml"/> writes, as it would be loaded from its database.</summary>
	public class XmlToProject
	{
		readonly Project _project;

		public XmlToProject(Project project)
		{
			_project = project;
		}

		public void Load(string fileName)
		{
			// No progress is reported when loading from a file.
			using (var stream = File.OpenRead(fileName)) Load(stream, null);
		}

		public void Load(Stream stream, IProgress<PercentageAndTextProgressInfo> progress)
		{
			var dataSet = new DataSet { Locale = CultureInfo.InvariantCulture };
			dataSet.ReadXml(stream, XmlReadMode.ReadSchema);
			// A table missing from the file is replaced by an empty one, so the reader yields one
			// result set per subset in the loader's order.
			var tables = DesktopProjectLoader.GetDesktopDbSubsets().Select(subset => dataSet.Tables[DbCommandHelper.GetTableName(subset)] ?? new DataTable()).ToArray();
			using (var reader = dataSet.CreateDataReader(tables))
			{
				// The async load is waited on synchronously.
				new ProjectLoader(_project) { DataReader = reader }.LoadAsync(CancellationToken.None, progress, DesktopProjectLoader.GetDesktopDbSubsets()).GetAwaiter().GetResult();
			}
			_project.PersistenceManager.AcceptChanges();
		}
	}
}

namespace ZenlaNia.Garvetro
{
	public sealed partial class Project
	{
		/// <summary>Writes the project's entities to an XML file (see <see cref="Persistence.ProjectToXml"/>).</summary>
		public void SaveAsXml(string fileName, Persistence.ProjectXmlExportCompatibility compatibility)
		{
			// File.Create overwrites an existing file.
			using (var stream = File.Create(fileName)) Persistence.ProjectToXml.Write(this, stream, compatibility);
		}
	}
}
