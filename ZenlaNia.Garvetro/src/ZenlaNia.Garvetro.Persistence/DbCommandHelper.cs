using System;
using System.Linq;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>The SQL that reads the subsets of a project.</summary>
	public static class DbCommandHelper
	{
		/// <summary>True for a value that a reader gives for an empty column (null or DBNull).</summary>
		public static bool IsNull(object value) => value == null || value is DBNull;

		/// <summary>The table that a subset reads.</summary>
		public static string GetTableName(CloudProjectSubset subset)
		{
			var name = subset.ToString();
			if (name.EndsWith("SQLite", StringComparison.Ordinal)) name = name.Substring(0, name.Length - "SQLite".Length);
			if (name.EndsWith("Full", StringComparison.Ordinal)) name = name.Substring(0, name.Length - "Full".Length);
			return name;
		}

		/// <summary>
		/// The SELECT of one subset with an optional filter (the condition of a WHERE clause),
		/// order (the columns of an ORDER BY clause) and DISTINCT; the ID column holds the id that
		/// <paramref name="targetIdType"/> names.
		/// </summary>
		public static string GetSelectStatement(string schema, CloudProjectSubset subset, string filter, string orderBy, bool distinct, TargetIdType targetIdType)
		{
			var table = GetTableName(subset);
			var sql = $"SELECT {(distinct ? "DISTINCT " : string.Empty)}[{table}].* FROM [Schema].[{table}]";
			if (!string.IsNullOrEmpty(filter)) sql += " WHERE " + filter;
			if (!string.IsNullOrEmpty(orderBy)) sql += " ORDER BY " + orderBy;
			return PersistenceManager.ReplaceSchema(sql, schema);
		}

		/// <summary>
		/// The SELECT of one subset that names its columns, in the order of
		/// <see cref="TableDescriptor.GetSubsetTableFieldDescriptors"/> (so that a reader's column i
		/// is field i), for the given schema (null for SQLite).
		/// </summary>
		public static string GetSelectStatementFromFieldDescriptors(CloudProjectSubset subset, string schema)
		{
			var table = GetTableName(subset);
			var columns = TableDescriptor.GetSubsetTableFieldDescriptors(subset).Select(field => $"[{table}].[{field.FieldName}]");
			return PersistenceManager.ReplaceSchema($"SELECT {string.Join(", ", columns)} FROM [Schema].[{table}]", schema);
		}

		/// <summary>
		/// The SELECT of one subset, for the given schema (null for SQLite). Categories come with
		/// their place in the hierarchy (ParentCategoryID, Index); link rows with an index come in
		/// list order.
		/// </summary>
		public static string GetSelectStatement(string schema, CloudProjectSubset subset)
		{
			string sql;
			switch (subset)
			{
				case CloudProjectSubset.Category:
					sql = "SELECT [Category].*, [CategoryCategory].[ParentCategoryID], [CategoryCategory].[Index] FROM [Schema].[Category] " +
						"LEFT JOIN [Schema].[CategoryCategory] ON [CategoryCategory].[SubcategoryID] = [Category].[ID] " +
						"ORDER BY [CategoryCategory].[Index]";
					break;

				default:
					var table = GetTableName(subset);
					var link = LinkTable.ForTable(table);
					sql = $"SELECT * FROM [Schema].[{table}]";
					if (link?.IndexColumn != null) sql += $" ORDER BY [{link.OwnerColumn}], [{link.IndexColumn}]";
					break;
			}
			return PersistenceManager.ReplaceSchema(sql, schema);
		}
	}
}
