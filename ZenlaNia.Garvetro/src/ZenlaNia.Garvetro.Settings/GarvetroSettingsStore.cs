using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Where setting values are kept: a key→text map. Keys are <see cref="GarvetroSettingsProperty"/>
	/// keys; a null text removes the entry.
	/// </summary>
	public abstract class GarvetroSettingsStore
	{
		/// <summary>Gets whose identity prefixes user-specific keys.</summary>
		public virtual IdentityType IdentityType { get; protected set; }

		/// <summary>Gets whether the store can be read.</summary>
		public abstract bool IsAvailable { get; }

		internal abstract SettingsStoreType StoreType { get; }

		/// <summary>Gets where the store lives.</summary>
		public abstract Uri Uri { get; }

		internal abstract Dictionary<string, string> Read(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken);

		internal abstract Task<Dictionary<string, string>> ReadAsync(IEnumerable<GarvetroSettingsProperty> collection, CancellationToken cancellationToken);

		internal abstract int Write(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken);

		internal abstract Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection, CancellationToken cancellationToken);

		/// <summary>Reads one value; null when it is not stored.</summary>
		internal string Read(GarvetroSettingsProperty property, CancellationToken cancellationToken)
		{
			return Read(new[] { property }, cancellationToken).TryGetValue(property.Key, out var value) ? value : null;
		}

		internal async Task<string> ReadAsync(GarvetroSettingsProperty property, CancellationToken cancellationToken)
		{
			return (await ReadAsync(new[] { property }, cancellationToken)).TryGetValue(property.Key, out var value) ? value : null;
		}

		internal int Write(IEnumerable<GarvetroSettingsPropertyValue> collection) => Write(collection, CancellationToken.None);

		internal Task<int> WriteAsync(IEnumerable<GarvetroSettingsPropertyValue> collection) => WriteAsync(collection, CancellationToken.None);

		/// <summary>
		/// The prefix of user-specific keys: the security identifier of the Windows user (its name
		/// where the platform has no identifier), or nothing for stores kept per account.
		/// </summary>
		internal string GetUserId()
		{
			if (IdentityType != IdentityType.Windows) return null;

			try
			{
				using (var identity = WindowsIdentity.GetCurrent())
				{
					var sid = identity.User?.Value;
					if (!string.IsNullOrEmpty(sid)) return sid;
				}
			}
			catch (Exception)
			{
				// Platforms without Windows identities fall back to the user name.
			}
			return System.Environment.UserName;
		}
	}
}
