using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Keeps settings as Key/Value rows in one table (ProjectSettings or ProjectUserSettings) of a
	/// SQLite project file. A connection in Connection is reused (and the caller's transaction with
	/// it); otherwise each call opens its own and disposes it afterwards.
	/// </summary>
	public class SQLiteSettingsStore : GarvetroDbSettingsStore
	{
		readonly string _filePath;
		readonly string _tableName;

		public SQLiteSettingsStore(string filePath, string tableName)
		{
			if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(nameof(filePath));
			if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException(nameof(tableName));

			_filePath = filePath;
			_tableName = tableName;
			IdentityType = IdentityType.Windows;
		}

		public override bool IsAvailable => Connection != null || File.Exists(_filePath);

		internal override SettingsStoreType StoreType => SettingsStoreType.SQLite;

		public override Uri Uri => new Uri(Path.GetFullPath(_filePath));

		string TableName => "[" + _tableName.Replace("]", "]]") + "]";

		string KeyOf(GarvetroSettingsProperty property, string userId)
		{
			return property.DesktopUserSpecific && !string.IsNullOrEmpty(userId) ? userId + "_" + property.Key : property.Key;
		}

		internal override Dictionary<string, string> Read(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			return ReadAsync(collection, cancellationToken).GetAwaiter().GetResult();
		}

		/// <summary>
		/// One query per property. A missing row or a NULL value leaves the property out of the
		/// result, so that its default applies.
		/// </summary>
		internal override async Task<Dictionary<string, string>> ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			var result = new Dictionary<string, string>();
			var created = OpenConnection();
			try
			{
				using (var command = Connection.CreateCommand())
				{
					command.CommandText = "SELECT [Value] FROM " + TableName + " WHERE [Key] = @Key";
					var keyParameter = command.CreateParameter();
					keyParameter.ParameterName = "@Key";
					command.Parameters.Add(keyParameter);

					var userId = GetUserId();
					foreach (var property in collection)
					{
						keyParameter.Value = KeyOf(property, userId);
						var value = await command.ExecuteScalarAsync(cancellationToken);
						if (value != null && value != DBNull.Value) result[property.Key] = value.ToString();
					}
				}
				return result;
			}
			finally
			{
				CloseConnection(created);
			}
		}

		internal override int Write(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			return WriteAsync(collection, cancellationToken).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Writes all values; a null text deletes the row, any other is inserted or replaced. On a
		/// connection of its own the writes share one transaction. Returns the number of values
		/// passed in.
		/// </summary>
		internal override async Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			var values = collection.ToList();
			var created = OpenConnection();
			DbTransaction transaction = null;
			try
			{
				if (created) transaction = Connection.BeginTransaction();

				using (var command = Connection.CreateCommand())
				{
					command.Transaction = transaction;
					var keyParameter = command.CreateParameter();
					keyParameter.ParameterName = "@Key";
					var valueParameter = command.CreateParameter();
					valueParameter.ParameterName = "@Value";

					var userId = GetUserId();
					foreach (var propertyValue in values)
					{
						var serializedValue = propertyValue.SerializedValue;
						command.Parameters.Clear();
						command.Parameters.Add(keyParameter);
						keyParameter.Value = KeyOf(propertyValue.Property, userId);

						if (serializedValue == null)
						{
							command.CommandText = "DELETE FROM " + TableName + " WHERE [Key] = @Key";
						}
						else
						{
							command.CommandText = "INSERT OR REPLACE INTO " + TableName + " ([Key], [Value]) VALUES (@Key, @Value)";
							command.Parameters.Add(valueParameter);
							valueParameter.Value = serializedValue;
						}
						await command.ExecuteNonQueryAsync(cancellationToken);
					}
				}

				transaction?.Commit();
			}
			catch
			{
				transaction?.Rollback();
				throw;
			}
			finally
			{
				transaction?.Dispose();
				CloseConnection(created);
			}
			return values.Count;
		}

		bool OpenConnection()
		{
			if (Connection != null) return false;
			Connection = SasSQLiteConnection.CreateAndOpen(_filePath);
			return true;
		}

		void CloseConnection(bool created)
		{
			if (!created || Connection == null) return;
			Connection.Dispose();
			Connection = null;
		}
	}
}
