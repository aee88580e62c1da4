using System;
using System.Linq;
using Breeze.ContextProvider;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>The persistence manager's side of the multi-user sync of a cloud project (DesktopCloudMultiUserManager).</summary>
	public partial class PersistenceManager
	{
		bool _isMultiUserSync;
		readonly System.Threading.AsyncLocal<bool> _isMultiUserSyncHere = new System.Threading.AsyncLocal<bool>();

		/// <summary>
		/// True while another user's changes are fetched and applied to the project. What the sync changes is not tracked
		/// as a change of this user (the manager puts into the maps itself what must still be saved); the user's own edits
		/// in the meantime (other threads, other async flows) are.
		/// </summary>
		public bool IsMultiUserSync
		{
			get => _isMultiUserSync;
			set => _isMultiUserSync = _isMultiUserSyncHere.Value = value;
		}

		/// <summary>True in the flow (thread or async call chain) that set <see cref="IsMultiUserSync"/>: its changes are the sync's.</summary>
		bool IsApplyingMultiUserChanges => _isMultiUserSync && _isMultiUserSyncHere.Value;

		/// <summary>True while the sync merges two keywords of the same key (their knowledge items go to the one kept).</summary>
		public bool IsMultiUserSyncMerge { get; set; }

		/// <summary>True while the sync adds a keyed entity whose key another entity of the project still has (the two are merged then).</summary>
		public bool AllowExistingKeys { get; set; }

		/// <summary>The entity's change in the change map, else in the live map; null if it has none.</summary>
		public EntityChange GetEntityChange(object entity)
		{
			if (entity == null) return null;
			lock (_entityStatesLock)
			{
				if (ChangeMap.TryGetValue(entity, out var change)) return change;
			}
			return LiveMap.TryGetValue(entity, out var liveChange) ? liveChange : null;
		}

		/// <summary>The state of the entity with the id in the change map, else in the live map; null if neither holds it.</summary>
		public EntityState? GetEntityState(Guid id)
		{
			lock (_entityStatesLock)
			{
				var change = ChangeMap.GetEntityChange(id) ?? LiveMap.GetEntityChange(id);
				return change?.EntityChange.EntityState;
			}
		}
	}
}
