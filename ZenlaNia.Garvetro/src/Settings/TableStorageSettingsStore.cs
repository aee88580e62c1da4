/*
 * Reads and writes settings as entities in one partition of an Azure Storage table, using a
 * SAS-token URI to reach it. Reads build an OData filter from the requested properties and collect
 * each returned entity's "Value" keyed by RowKey. Writes upsert entities in transactions of up to
 * 100. When a request fails with 403 and a refresh callback was supplied, each operation fetches a
 * new token once, replaces the shared client and restarts from the beginning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Azure;
using Azure.Data.Tables;
using ZenlaNia.ApplicationInsights;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>Provides access to a settings store that is backed by an Azure Table.</summary>
	public class TableStorageSettingsStore : GarvetroSettingsStore
	{
		#region _members
		/// <summary>
		/// Kept without the token so that a refreshed token can be appended to it when the client
		/// is rebuilt.
		/// </summary>
		private Uri _tableAbsoluteUri;
		/// <summary>
		/// Replaced after a successful token refresh; every later call on this instance uses the
		/// new client.
		/// </summary>
		private TableClient _tableClient;
		private string _partitionKey;

		/// <summary>A callback provided by the client to fetch a new token</summary>
		private readonly Func<CancellationToken, Task<string>> RefreshAccessToken;
		#endregion

		#region _ctor
		/// <summary>Initializes a new instance.</summary>
		/// <param name="tableAbsoluteUri">The absolute uri of an Azure Storage Table (ie: https://MyAccount.table.core.windows.net/MyTable)</param>
		/// <param name="sasToken">The sas token of the table.</param>
		/// <param name="partitionKey">The partition key to read and write to.</param>
		public TableStorageSettingsStore(Uri tableAbsoluteUri, string sasToken, string partitionKey, Func<CancellationToken, Task<string>> refreshAccessToken = null)
		{
			// The token is appended verbatim to the table URI, so it has to carry its own leading
			// "?".
			var uri = GenerateSasTokenUri(tableAbsoluteUri, sasToken);
			_tableClient = new TableClient(uri);
			_partitionKey = partitionKey;
			_tableAbsoluteUri = tableAbsoluteUri;
			RefreshAccessToken = refreshAccessToken;	
		}

		/// <summary>
		/// Plain string concatenation with no separator or encoding added, so the token text
		/// decides the query string.
		/// </summary>
		private Uri GenerateSasTokenUri(Uri tableAbsoluteUri, string sasToken) => new Uri(tableAbsoluteUri.ToString() + sasToken);
		#endregion

		#region Properties
		public override IdentityType IdentityType => IdentityType.Garvetro;
		/// <summary>
		/// Fixed at true; no connectivity check is made.
		/// </summary>
		public override bool IsAvailable { get; } = true;
		internal override SettingsStoreType StoreType { get; } = SettingsStoreType.TableStorage;
		public override Uri Uri => _tableClient.Uri;
		#endregion
		#region Methods

		/// <summary>
		/// Doubles single quotes for OData string literals, e.g. O'Neil becomes O''Neil; null stays
		/// null and so becomes an empty literal.
		/// </summary>
		private static string EscapeFilterValue(string value) => value?.Replace("'", "''");

		/// <summary>
		/// Returns "(PartitionKey eq 'p') and (RowKey eq 'a' or RowKey eq 'b')" for keys a and b;
		/// with queryWithRowKey it matches SettingName and Version pairs instead of keys.
		/// </summary>
		public string CreateTableQuery(IEnumerable<GarvetroSettingsProperty> collection, bool queryWithRowKey)
		{
			string query = $"PartitionKey eq '{EscapeFilterValue(_partitionKey)}'";
			var queryFilter = string.Empty;
			if (queryWithRowKey)
			{
				// Grouping by name yields one clause per setting name, which keeps the filter
				// short when many keys share a name.
				var groupedModels = collection.Select(property => new { SettingsName = property.SettingName, Version = property.SettingVersion }).GroupBy(item => item.SettingsName);
				foreach (var entry in groupedModels)
				{
					var settingsName = entry.First().SettingsName;
					// Only the first property's version in each group is used, so other versions
					// of the same name are not queried.
					var version = entry.First().Version;

					// Version is written as a bare numeric literal, so it compares against a
					// number, not a string.
					var filter = $"(SettingName eq '{EscapeFilterValue(settingsName)}' and Version eq {version})";
					if (!string.IsNullOrEmpty(queryFilter))
						queryFilter += $" or {filter}";
					else
						queryFilter = filter;
				}
			}
			else
			{
				foreach (var property in collection)
				{
					var filter = $"RowKey eq '{EscapeFilterValue(property.Key)}'";
					if (!string.IsNullOrEmpty(queryFilter))
						queryFilter += $" or {filter}";
					else
						queryFilter = filter;
				}
			}

			// An empty collection leaves only the partition clause, and the query then returns
			// every entity in the partition.
			if (!string.IsNullOrEmpty(queryFilter))
				queryFilter = $"({query}) and ({queryFilter})";
			else
				queryFilter = query;

			return queryFilter;
		}

		/// <summary>
		/// Keys the result by RowKey, not SettingName; retries once after a 403 when a refresh
		/// callback exists.
		/// </summary>
		internal override Dictionary<string, string> Read(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			bool retried = false;
			Dictionary<string, string> dic;
			while(true) 
			{
				dic = new Dictionary<string, string>();

				string filter = CreateTableQuery(collection, false);

				// check query url length
				if (filter.Length > 2000)
				{
					// Above 2000 characters the RowKey filter is swapped for the name-and-version
					// form, which is usually shorter.
					filter = CreateTableQuery(collection, true);
				}

				try
				{
					// The pageable is enumerated lazily, so paging requests and their failures
					// happen inside the foreach.
					Pageable<TableEntity> queryResponse = _tableClient.Query<TableEntity>(filter);
					foreach (var entity in queryResponse)
					{
						// Entities without a Value property are skipped; a repeated RowKey keeps
						// the last value seen.
						if (entity.ContainsKey("Value"))
							dic[entity.RowKey] = entity.GetString("Value");
					}
				}
				catch (RequestFailedException ex)
				{
					// handle 403 error
					if (ex.Status == 403 && !retried && RefreshAccessToken != null)
					{
						// Blocks on the asynchronous callback, because this path is synchronous.
						var newSafToken = RefreshAccessToken(cancellationToken).GetAwaiter().GetResult();
						var uri = GenerateSasTokenUri(_tableAbsoluteUri, newSafToken);
						_tableClient = new TableClient(uri);
						retried = true;
						// Restarts the whole query with a fresh dictionary, so entries from the
						// failed attempt are dropped.
						continue;
					}
					// Any other request failure is tracked and ends the loop, returning whatever
					// entities were read before it.
					Telemetry.TrackException(ex);
				}
				break;
			}
			return dic;
		}
		
		/// <summary>
		/// Same flow as Read, but it awaits page by page and passes the cancellation token to the
		/// query.
		/// </summary>
		internal override async Task<Dictionary<string, string>> ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			bool retried = false;
			Dictionary<string, string> dic;
			
			while(true) 
			{
				dic = new Dictionary<string, string>();

				string filter = CreateTableQuery(collection, false);

				// check query url length
				if (filter.Length > 2000)
				{
					filter = CreateTableQuery(collection, true);
				}

				try
				{
					AsyncPageable<TableEntity> queryResponse = _tableClient.QueryAsync<TableEntity>(filter, default, default, cancellationToken);
					await foreach (var entity in queryResponse.AsPages())
					{
						foreach(var value in entity.Values)
						{
							if (value.ContainsKey("Value"))
								dic[value.RowKey] = value.GetString("Value");
						}
					}
				}
				catch (RequestFailedException ex)
				{
					// handle 403 error
					if (ex.Status == 403 && !retried && RefreshAccessToken != null)
					{
						var newSafToken = await RefreshAccessToken(cancellationToken);
						var uri = GenerateSasTokenUri(_tableAbsoluteUri, newSafToken);
						_tableClient = new TableClient(uri);
						retried = true;
						
						continue;
					}
				}
				
				break;
			}
			
			return dic;
		}

		/// <summary>
		/// Returns the number of entities the service reports as written; properties with an empty
		/// key are skipped.
		/// </summary>
		internal override int Write(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			bool retried = false;
			List<TableTransactionAction> actions;
			int writeCount;
			
			while(true) 
			{
				// Reset on each attempt so that a retry does not resubmit stale actions or add to
				// an old count.
				actions = new List<TableTransactionAction>(); // Need to do a retry, we would have a wrong action. 
				writeCount = 0;
				var actionsData = new StringBuilder();
				
				try
				{
					foreach (var property in collection)
					{
						var p = property.Property;
						string key = p.Key;
						// A table entity needs both keys; with an empty partition key nothing is
						// written and the result is 0.
						if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(_partitionKey))
						{
							object value = property.SerializedValue;
							var tableEntity = new TableEntity(_partitionKey, key)
							{
								{ "SettingName", p.SettingName },
								{ "Version", p.SettingVersion },
								{ "Value", value ?? string.Empty }
							};
							actionsData.AppendLine($"PK: {_partitionKey ?? "_partitionKey is null"}| K: {key ?? "key is null"}| SN: {p.SettingName}| V: {value ?? "null"}");
							// UpsertReplace overwrites the whole entity, so properties not listed
							// here are removed from an existing row.
							actions.Add(new TableTransactionAction(TableTransactionActionType.UpsertReplace, tableEntity));
							
							// Flushes every 100 actions, the maximum an Azure table transaction
							// accepts, e.g. 250 properties go out as 100, 100 and 50.
							if (actions.Count == 100)
							{
								var response = _tableClient.SubmitTransactionAsync(actions, cancellationToken).GetAwaiter().GetResult();
								writeCount += response.Value.Count;
								actions.Clear();
							}
						}
					}

					// Sends the final partial batch; when the count is an exact multiple of 100
					// nothing is left to send.
					if (actions.Count > 0)
					{
						var response = _tableClient.SubmitTransactionAsync(actions, cancellationToken).GetAwaiter().GetResult();
						writeCount += response.Value.Count;
					}
				}
				catch (RequestFailedException ex)
				{
					// handle 403 error
					if (ex.Status == 403 && !retried && RefreshAccessToken != null)
					{
						var newSafToken = RefreshAccessToken(cancellationToken).GetAwaiter().GetResult();
						_tableClient = new TableClient(GenerateSasTokenUri(_tableAbsoluteUri, newSafToken));
						retried = true;
						// The retry restarts the whole collection, so batches already committed
						// are written again; the upserts make that harmless.
						continue;
					}

					// The exception is eaten, and the count returned covers only the batches
					// committed before the failure.
					Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat,
						(nameof(_partitionKey), _partitionKey), 
						(nameof(_tableClient), _tableClient.Name));
				}
				break;
			}

			return writeCount;
		}

		/// <summary>
		/// Same flow as Write, awaiting each transaction and the token refresh instead of blocking
		/// on them.
		/// </summary>
		internal override async Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			bool retried = false;
			List<TableTransactionAction> actions;
			int writeCount;
			
			while(true) 
			{
				actions = new List<TableTransactionAction>(); // Need to do a retry, we would have a wrong action. 
				writeCount = 0;
				var actionsData = new StringBuilder();
				
				try
				{
					foreach (var property in collection)
					{
						var p = property.Property;
						string key = p.Key;
						if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(_partitionKey))
						{
							object value = property.SerializedValue;
							var tableEntity = new TableEntity(_partitionKey, key)
							{
								{ "SettingName", p.SettingName },
								{ "Version", p.SettingVersion },
								{ "Value", value ?? string.Empty }
							};
							actionsData.AppendLine($"PK: {_partitionKey ?? "_partitionKey is null"}| K: {key ?? "key is null"}| SN: {p.SettingName}| V: {value ?? "null"}");
							actions.Add(new TableTransactionAction(TableTransactionActionType.UpsertReplace, tableEntity));
							
							if (actions.Count == 100)
							{
								var response = await _tableClient.SubmitTransactionAsync(actions, cancellationToken);
								writeCount += response.Value.Count;
								actions.Clear();
							}
						}
					}

					if (actions.Count > 0)
					{
						var response = await _tableClient.SubmitTransactionAsync(actions, cancellationToken);
						writeCount += response.Value.Count;
					}
				}
				catch (RequestFailedException ex)
				{
					// handle 403 error
					if (ex.Status == 403 && !retried && RefreshAccessToken != null)
					{
						var newSafToken = await RefreshAccessToken(cancellationToken);
						_tableClient = new TableClient(GenerateSasTokenUri(_tableAbsoluteUri, newSafToken));
						retried = true;
						continue;
					}

					Telemetry.TrackException(ex, SeverityLevel.Error, ExceptionFlow.Eat,
						(nameof(_partitionKey), _partitionKey), 
						(nameof(_tableClient), _tableClient.Name));
				}
				break;
			}

			return writeCount;
		}
		#endregion
	}
}
