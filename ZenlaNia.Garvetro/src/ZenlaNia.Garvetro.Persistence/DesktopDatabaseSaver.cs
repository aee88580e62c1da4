using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Breeze.ContextProvider;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Writes the tracked changes of a desktop project (SQLite or SQL Server) on an open connection
	/// inside the caller's transaction. <see cref="ProjectSaver.ConsolidateAsync"/> prepares the
	/// save map (link rows of changed lists, creation and modification stamps); then rows of deleted
	/// entities go, added entities are inserted, changed ones updated with all their columns, the
	/// link rows of the map are deleted and inserted, and each change gets a row in Changeset
	/// under the save's number.
	/// </summary>
	internal class DesktopDatabaseSaver : ProjectSaver, IDbProjectSaver
	{
		readonly Dictionary<string, string[]> _tableColumns = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		public DesktopDatabaseSaver(Project project, DbConnection connection) : base(project)
		{
			Connection = connection;
			// The entities written by this save with their changes, and the entities that the
			// change set records (those of the save that the tables hold).
			SaveMap = new Dictionary<object, EntityChange>();
			ChangesetMap = new Dictionary<object, EntityChange>();
		}

		public DbConnection Connection { get; }

		PersistenceManager PersistenceManager => Project.PersistenceManager;

		public async Task SaveAsync(IList<KeyValuePair<GarvetroEntity, EntityState>> changes, IDictionary<GarvetroEntity, List<string>> modifiedProperties, long changesetNumber, CancellationToken cancellationToken)
		{
			var tables = EntityTable.All.ToList();
			int Order(GarvetroEntity entity) => tables.IndexOf(EntityTable.ForEntity(entity));

			var known = changes.Where(change => EntityTable.ForEntity(change.Key) != null).ToList();
			foreach (var change in changes.Except(known))
				Telemetry.TrackTrace("Entity type not stored", SeverityLevel.Warning, ("Type", change.Key.GetType().Name));

			// Two records per entity: the save's, which consolidation turns into columns and link
			// rows, and the change set's, which keeps the properties the user changed.
			EntityChange NewChange(KeyValuePair<GarvetroEntity, EntityState> change)
			{
				var entityChange = new EntityChange(change.Value);
				if (change.Value == EntityState.Modified && modifiedProperties.TryGetValue(change.Key, out var names))
					foreach (var name in names) entityChange.OriginalValuesMap[name] = null;
				return entityChange;
			}
			foreach (var change in known)
			{
				SaveMap[change.Key] = NewChange(change);
				ChangesetMap[change.Key] = NewChange(change);
			}

			// The links of knowledge items to categories and keywords are stored from the
			// category's and keyword's side: a new item's categories and keywords write theirs.
			foreach (var item in known.Where(change => change.Value == EntityState.Added).Select(change => change.Key).OfType<KnowledgeItem>())
			{
				foreach (var owner in item.Categories.Cast<GarvetroEntity>().Concat(item.Keywords))
				{
					if (!SaveMap.TryGetValue(owner, out var ownerChange)) SaveMap[owner] = ownerChange = new EntityChange(EntityState.Modified);
					if (ownerChange.EntityState == EntityState.Modified) ownerChange.OriginalValuesMap[nameof(Category.KnowledgeItems)] = null;
				}
			}

			await ConsolidateAsync(cancellationToken);
			ConsolidateCreatedAndModified();

			// Deletions first, dependent entities before the ones they point at.
			foreach (var change in known.Where(change => change.Value == EntityState.Deleted).OrderByDescending(change => Order(change.Key)))
				await DeleteAsync(change.Key, cancellationToken);

			foreach (var change in known.Where(change => change.Value == EntityState.Added).OrderBy(change => Order(change.Key)))
				await InsertAsync(change.Key, cancellationToken);

			foreach (var change in known.Where(change => change.Value == EntityState.Modified))
				await UpdateAsync(change.Key, cancellationToken);

			var linkRows = SaveMap.OfKeyType<ParentSubitem>().ToList();
			foreach (var row in linkRows.Where(row => row.EntityChange.EntityState == EntityState.Deleted))
				await DeleteLinkRowAsync(row.Entity, row.EntityChange, cancellationToken);
			foreach (var row in linkRows.Where(row => row.EntityChange.EntityState == EntityState.Added))
				await InsertLinkRowAsync(row.Entity, cancellationToken);

			if (known.Any(change => change.Key is Category))
				await WriteCategoryHierarchyAsync(cancellationToken);

			await WriteChangesetAsync(changesetNumber, cancellationToken);
		}

		async Task<string[]> GetColumnsAsync(string tableName, CancellationToken cancellationToken)
		{
			if (_tableColumns.TryGetValue(tableName, out var columns)) return columns;

			using (var command = Connection.CreateCommand())
			{
				command.CommandText = PersistenceManager.ReplaceSchema($"SELECT * FROM [Schema].[{tableName}] WHERE 1 = 0");
				using (var reader = await command.ExecuteReaderAsync(cancellationToken))
					columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
			}
			return _tableColumns[tableName] = columns;
		}

		DbCommand CreateCommand(string sql)
		{
			var command = Connection.CreateCommand();
			command.CommandText = PersistenceManager.ReplaceSchema(sql);
			return command;
		}

		static void AddParameter(DbCommand command, string name, object value)
		{
			var parameter = command.CreateParameter();
			parameter.ParameterName = name;
			parameter.Value = value ?? DBNull.Value;
			command.Parameters.Add(parameter);
		}

		async Task DeleteAsync(GarvetroEntity entity, CancellationToken cancellationToken)
		{
			var table = EntityTable.ForEntity(entity);
			using (var command = CreateCommand($"DELETE FROM [Schema].[{table.TableName}] WHERE [ID] = @ID"))
			{
				AddParameter(command, "@ID", entity.Id);
				await command.ExecuteNonQueryAsync(cancellationToken);
			}
		}

		async Task InsertAsync(GarvetroEntity entity, CancellationToken cancellationToken)
		{
			var table = EntityTable.ForEntity(entity);
			var columns = table.GetWritableColumns(await GetColumnsAsync(table.TableName, cancellationToken)).ToList();

			using (var command = CreateCommand($"INSERT INTO [Schema].[{table.TableName}] ({string.Join(", ", columns.Select(column => "[" + column + "]"))}) " +
				$"VALUES ({string.Join(", ", columns.Select((column, index) => "@p" + index))})"))
			{
				for (var i = 0; i < columns.Count; i++)
				{
					table.TryGetColumnValue(entity, columns[i], out var value);
					AddParameter(command, "@p" + i, value);
				}
				await command.ExecuteNonQueryAsync(cancellationToken);
			}
		}

		async Task UpdateAsync(GarvetroEntity entity, CancellationToken cancellationToken)
		{
			var table = EntityTable.ForEntity(entity);
			var columns = table.GetWritableColumns(await GetColumnsAsync(table.TableName, cancellationToken))
				.Where(column => !string.Equals(column, "ID", StringComparison.OrdinalIgnoreCase)).ToList();

			using (var command = CreateCommand($"UPDATE [Schema].[{table.TableName}] SET {string.Join(", ", columns.Select((column, index) => "[" + column + "] = @p" + index))} WHERE [ID] = @ID"))
			{
				for (var i = 0; i < columns.Count; i++)
				{
					table.TryGetColumnValue(entity, columns[i], out var value);
					AddParameter(command, "@p" + i, value);
				}
				AddParameter(command, "@ID", entity.Id);
				await command.ExecuteNonQueryAsync(cancellationToken);
			}
		}

		/// <summary>The link table of a link row (named after it) and its parent, child and index columns.</summary>
		static IList<ITableFieldDescriptor> GetLinkFields(ParentSubitem row, out TableDescriptor table)
		{
			var tableName = (TableDescriptorId)Enum.Parse(typeof(TableDescriptorId), row.GetType().Name);
			table = TableDescriptor.GetTableDescriptors().Single(descriptor => descriptor.TableName == tableName);
			return table.GetTableFieldDescriptors(true).ToList();
		}

		static object GetLinkValue(ParentSubitem row, int fieldIndex)
		{
			switch (fieldIndex)
			{
				case 0: return row.ParentId;
				case 1: return row.SubitemId;
				default: return ((IParentSubitemWithIndex)row).Index;
			}
		}

		/// <summary>
		/// Deletes the rows of a link table that match a deleted link row in the columns its change
		/// names (the parent column where it names none): all links of a parent, or of a child.
		/// </summary>
		async Task DeleteLinkRowAsync(ParentSubitem row, EntityChange change, CancellationToken cancellationToken)
		{
			var fields = GetLinkFields(row, out var table);
			var keys = fields.Select((field, index) => (field, index)).Where(pair => change.OriginalValuesMap.ContainsKey(pair.field.FieldName)).ToList();
			if (keys.Count == 0) keys.Add((fields[0], 0));

			using (var command = CreateCommand($"DELETE FROM [Schema].[{table.TableName}] WHERE {string.Join(" AND ", keys.Select(key => $"[{key.field.FieldName}] = @p{key.index}"))}"))
			{
				foreach (var key in keys) AddParameter(command, "@p" + key.index, GetLinkValue(row, key.index));
				await command.ExecuteNonQueryAsync(cancellationToken);
			}
		}

		async Task InsertLinkRowAsync(ParentSubitem row, CancellationToken cancellationToken)
		{
			var fields = GetLinkFields(row, out var table);
			using (var command = CreateCommand($"INSERT INTO [Schema].[{table.TableName}] ({string.Join(", ", fields.Select(field => "[" + field.FieldName + "]"))}) " +
				$"VALUES ({string.Join(", ", fields.Select((field, index) => "@p" + index))})"))
			{
				for (var i = 0; i < fields.Count; i++) AddParameter(command, "@p" + i, GetLinkValue(row, i));
				await command.ExecuteNonQueryAsync(cancellationToken);
			}
		}

		/// <summary>The category hierarchy is written as a whole: parent (none at the top) and position of every category.</summary>
		async Task WriteCategoryHierarchyAsync(CancellationToken cancellationToken)
		{
			using (var command = CreateCommand("DELETE FROM [Schema].[CategoryCategory]"))
				await command.ExecuteNonQueryAsync(cancellationToken);

			foreach (var category in Project.AllCategoriesInHierarchy)
			{
				using (var command = CreateCommand("INSERT INTO [Schema].[CategoryCategory] ([ParentCategoryID], [SubcategoryID], [Index]) VALUES (@Parent, @Category, @Index)"))
				{
					AddParameter(command, "@Parent", category.ParentCategory?.Id);
					AddParameter(command, "@Category", category.Id);
					AddParameter(command, "@Index", category.Index);
					await command.ExecuteNonQueryAsync(cancellationToken);
				}
			}
		}

		/// <summary>
		/// One Changeset row per entity of <see cref="ChangesetMap"/> under the save's number: an
		/// insert or delete, or an update with its changed property names sorted and joined by
		/// "|". A change of no recorded property writes no row.
		/// </summary>
		async Task WriteChangesetAsync(long changesetNumber, CancellationToken cancellationToken)
		{
			foreach (var pair in ChangesetMap.OfKeyType<GarvetroEntity>())
			{
				DbOperation operation;
				object updatedFields = DBNull.Value;
				switch (pair.EntityChange.EntityState)
				{
					case EntityState.Added: operation = DbOperation.Insert; break;
					case EntityState.Deleted: operation = DbOperation.Delete; break;
					case EntityState.Modified:
						if (!pair.EntityChange.OriginalValuesMap.Any()) continue;
						operation = DbOperation.Update;
						updatedFields = string.Join("|", pair.EntityChange.OriginalValuesMap.Keys.OrderBy(key => key, StringComparer.Ordinal));
						break;
					default: continue;
				}

				using (var command = CreateCommand("INSERT INTO [Schema].[Changeset] ([Number], [EntityName], [ID], [ChangeType], [UpdatedFields]) VALUES (@Number, @EntityName, @ID, @ChangeType, @UpdatedFields)"))
				{
					AddParameter(command, "@Number", changesetNumber);
					AddParameter(command, "@EntityName", pair.Entity.GetType().Name);
					AddParameter(command, "@ID", pair.Entity.Id);
					AddParameter(command, "@ChangeType", (int)operation);
					AddParameter(command, "@UpdatedFields", updatedFields);
					await command.ExecuteNonQueryAsync(cancellationToken);
				}
			}
		}
	}
}
