using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Keeps values for the life of the process only: volatile engines and projects, and the
	/// fallback when no other store can be had.
	/// </summary>
	public class InMemorySettingsStore : GarvetroSettingsStore
	{
		/// <summary>
		/// A concurrent dictionary, because reads and writes may come from several threads.
		/// </summary>
		readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

		public InMemorySettingsStore(IdentityType identityType)
		{
			IdentityType = identityType;
		}

		public override bool IsAvailable => true;

		internal override SettingsStoreType StoreType => SettingsStoreType.InMemory;

		public override Uri Uri => new Uri("memory://settings/");

		string KeyOf(GarvetroSettingsProperty property)
		{
			var userId = property.DesktopUserSpecific ? GetUserId() : null;
			// User-specific values are stored under "<userId>_<key>", e.g. user "u1" and key
			// "Theme" give "u1_Theme". Without a user id the plain key is used.
			return string.IsNullOrEmpty(userId) ? property.Key : userId + "_" + property.Key;
		}

		internal override Dictionary<string, string> Read(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			var result = new Dictionary<string, string>();
			foreach (var property in collection)
			{
				// Results are keyed by the property's plain key, not the stored key. Properties
				// with no value are left out.
				if (_values.TryGetValue(KeyOf(property), out var value)) result[property.Key] = value;
			}
			return result;
		}

		internal override Task<Dictionary<string, string>> ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken)
		{
			// Runs synchronously and returns an already completed task.
			return Task.FromResult(Read(collection, cancellationToken));
		}

		internal override int Write(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			var count = 0;
			foreach (var propertyValue in collection)
			{
				// Counts every item, removals included.
				++count;
				var key = KeyOf(propertyValue.Property);
				// A serialized value that is not a string (e.g. null) removes the stored entry.
				if (propertyValue.SerializedValue is string value) _values[key] = value;
				else _values.TryRemove(key, out _);
			}
			return count;
		}

		internal override Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken)
		{
			return Task.FromResult(Write(collection, cancellationToken));
		}
	}
}
