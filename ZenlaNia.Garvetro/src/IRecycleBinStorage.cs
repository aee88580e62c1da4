/*
 * Internal storage contract for the recycle bin, carrying a version number alongside its
 * operations. Each method is asynchronous and takes a cancellation token that defaults to none.
 * Every method except CommitAsync runs on a DbConnection supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	internal interface IRecycleBinStorage
	{
		long RecycleBinVersion { get; }

		Task DeleteRecycleBinItemByIdAsync(Guid id, DbConnection connection, CancellationToken cancellationToken = default);
		Task<IEnumerable<RecycleBinItem>> LoadInfoAsync(DbConnection connection, RecycleBinEntityType entityType, CancellationToken cancellationToken = default);
		/// <summary>
		/// Unlike the other methods, this one takes a persistence manager instead of a connection,
		/// and a retry counter that starts at 1.
		/// </summary>
		Task CommitAsync(IEnumerable<RecycleBinItem> recycleBinItems, Persistence.PersistenceManager persistenceManager, int retryCounter = 1, CancellationToken cancellationToken = default);
		/// <summary>
		/// Takes pairs of an item id and an optional record id, and returns data strings with
		/// entity types keyed by Guid.
		/// </summary>
		Task<Dictionary<Guid, (string entityData, RecycleBinEntityType entityType)>> GetCompressedEntityDataAsync(DbConnection connection, IEnumerable<(Guid itemId, Guid? recordId)> itemIds, CancellationToken cancellationToken = default);
		Task<RecycleBinItem> GetItemByIdAsync(Guid id, DbConnection connection, CancellationToken cancellationToken = default);
		Task TruncateRecycleBinAsync(DbConnection connection, CancellationToken cancellationToken = default);
	}
}
