using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Breeze.ContextProvider;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Writes the tracked changes of a desktop project (SQLite or SQL Server) on an open connection
	/// inside the caller's transaction: rows of deleted entities go, added entities are inserted,
	/// changed ones updated with all their columns; the link rows of added and changed owners are
	/// written anew, and each change gets a row in Changeset under the save's number.
	/// </summary>
	internal class DesktopDatabaseSaver : IDbProjectSaver
	{
		readonly Dictionary<string, string[]> _tableColumns = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		public DesktopDatabaseSaver(Project project, DbConnection connection)
		{
			Project = project;
			Connection = connection;
		}

		public Project Project { get; }

		public DbConnection Connection { get; }

		PersistenceManager PersistenceManager => Project.PersistenceManager;

		/// <summary>The entities written by this save, with their changes.</summary>
		public Dictionary<object, EntityChange> SaveMap { get; } = new Dictionary<object, EntityChange>();

		/// <summary>The entities that the change set records (those of the save that the tables hold).</summary>
		public Dictionary<object, EntityChange> ChangesetMap { get; } = new Dictionary<object, EntityChange>();

		public async Task SaveAsync(IList<KeyValuePair<GarvetroEntity, EntityState>> changes, IDictionary<GarvetroEntity, List<string>> modifiedProperties, long changesetNumber, CancellationToken cancellationToken)
		{
			var tables = EntityTable.All.ToList();
			int Order(GarvetroEntity entity) => tables.IndexOf(EntityTable.ForEntity(entity));

			var known = changes.Where(change => EntityTable.ForEntity(change.Key) != null).ToList();
			foreach (var change in changes.Except(known))
				Telemetry.TrackTrace("Entity type not stored", SeverityLevel.Warning, ("Type", change.Key.GetType().Name));

			foreach (var change in known)
			{
				var entityChange = new EntityChange(change.Value);
				if (change.Value == EntityState.Modified && modifiedProperties.TryGetValue(change.Key, out var names))
					foreach (var name in names) entityChange.OriginalValuesMap[name] = null;
				SaveMap[change.Key] = entityChange;
				ChangesetMap[change.Key] = entityChange;
			}

			// Deletions first, dependent entities before the ones they point at.
			foreach (var change in known.Where(change => change.Value == EntityState.Deleted).OrderByDescending(change => Order(change.Key)))
				await DeleteAsync(change.Key, cancellationToken);

			foreach (var change in known.Where(change => change.Value == EntityState.Added).OrderBy(change => Order(change.Key)))
				await InsertAsync(change.Key, cancellationToken);

			foreach (var change in known.Where(change => change.Value == EntityState.Modified))
				await UpdateAsync(change.Key, cancellationToken);

			foreach (var change in known.Where(change => change.Value == EntityState.Added || change.Value == EntityState.Modified))
				await WriteLinksAsync(change.Key, cancellationToken);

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

		async Task WriteLinksAsync(GarvetroEntity owner, CancellationToken cancellationToken)
		{
			foreach (var link in LinkTable.All.Where(link => link.OwnerType == owner.GetType()))
			{
				using (var command = CreateCommand($"DELETE FROM [Schema].[{link.TableName}] WHERE [{link.OwnerColumn}] = @Owner"))
				{
					AddParameter(command, "@Owner", owner.Id);
					await command.ExecuteNonQueryAsync(cancellationToken);
				}

				var items = link.Items(owner).ToList();
				if (items.Count == 0) continue;

				var sql = link.IndexColumn == null
					? $"INSERT INTO [Schema].[{link.TableName}] ([{link.OwnerColumn}], [{link.ItemColumn}]) VALUES (@Owner, @Item)"
					: $"INSERT INTO [Schema].[{link.TableName}] ([{link.OwnerColumn}], [{link.ItemColumn}], [{link.IndexColumn}]) VALUES (@Owner, @Item, @Index)";
				for (var index = 0; index < items.Count; index++)
				{
					using (var command = CreateCommand(sql))
					{
						AddParameter(command, "@Owner", owner.Id);
						AddParameter(command, "@Item", items[index].Id);
						if (link.IndexColumn != null) AddParameter(command, "@Index", index);
						await command.ExecuteNonQueryAsync(cancellationToken);
					}
				}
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
