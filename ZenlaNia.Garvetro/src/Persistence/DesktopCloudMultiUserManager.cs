using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace ZenlaNia.Garvetro.Persistence
{
	internal partial class DesktopCloudMultiUserManager : DesktopMultiUserManager
	{
		#region constructors

		public DesktopCloudMultiUserManager(Project project)
			: base(project)
		{
		}

		#endregion

		#region fields

		private Newtonsoft.Json.JsonSerializer _serializer;

		private JsonSerializer Serializer
		{
			get
			{
				return LazyInitializer.EnsureInitialized(ref _serializer, () =>
				{
					var settings = new JsonSerializerSettings();
					GarvetroJsonConfig.Configure(settings, GarvetroSerializationContextType.Persistence, StreamingContextStates.All, GarvetroEntityCloneOption.RetainOriginalId, Project, null);

					var serializer = JsonSerializer.Create(settings);
					return serializer;
				});
			}
		}

		#endregion

		/// <summary>Clears the current live and change map of any items that are "untouched" editions of things, which have not beens synced up yet, by comparing the JSON with current state.</summary>
		private void CleanupInsertTokens<T>(IEnumerable<( Guid ID, JToken Token )> inserts, Func<string, GarvetroPropertyDescriptor<T>> propertyDescriptorExtractor, Func<T, List<PropertyValuePair<T>>, IEnumerable<(PropertyValuePair<T> Property, Boolean IsChange)>> willUpdateMultiUserChanges) where T : GarvetroEntity
		{
			void CleanAndRemove(IDictionary<Object, EntityChange> map, String name)
			{
				var toRecheck = map.Select(p => new { Entity = p.Key as T, Change = p.Value })
						.Where(r => r.Entity != null)
						.GroupBy(p => p.Entity.Id)
						.Select(p => p.First())
						.Join(inserts, r => r.Entity.Id, p => p.ID, (r, i) => new { r.Entity, r.Change, i.Token })
						.ToList();

				var verifyTable = toRecheck.Select(p => new
				{
					p.Entity,
					p.Change,
					MultiUserChanges = willUpdateMultiUserChanges(p.Entity, p.Change.MultiUserChanges.OfType<PropertyValuePair<T>>().ToList()),
				}).ToList();

				foreach (var pr in verifyTable)
				{
					var pairsToRemove = pr.MultiUserChanges.Where(p => p.IsChange == false);
					foreach (var item in pairsToRemove)
					{
						// The CleanedChangeData accessor in `GarvetroUserPropertyDescriptor<EntityChange::CleanedChangeData>::GetValue()` creates these blank `EntityChange` objects keyed to entities with no actual data, (to facilitate caching - i think) so we need to find the correct entity for the multi user thing, and take away the value there. This is broadly per-property, so we can't just drop the entire entry.
						var key = map.Keys.Single(t => Object.ReferenceEquals(t, pr.Entity));
						if (map[key].MultiUserChanges.Remove(item.Property))
						{
							this.Project.SetChangedAndExecuteOnChanged();
						}
					}
				}
			}

			CleanAndRemove(this.Project.PersistenceManager.ChangeMap, nameof(this.Project.PersistenceManager.ChangeMap));
			CleanAndRemove(this.Project.PersistenceManager.LiveMap, nameof(this.Project.PersistenceManager.LiveMap));
		}

		/// <summary>
		/// Cleans up and converts the insertions, yielding fresh entities of <typeparamref name="T"/>.
		/// </summary>
		/// <typeparam name="T">The type to convert insert tokens to.</typeparam>
		/// <param name="inserts"></param>
		/// <param name="findId">Used to track the IDs of the entities.</param>
		/// <param name="propertyDescriptorExtractor">Used to resolve property descriptors from property names, when inspecting multi-user changes.</param>
		/// <param name="willUpdateMultiUserChanges">Used to figure out if the changes already exist in an entry, or if we should take them from the insert token.</param>
		/// <param name="specialCasesHandler">Can be used to special case certain tokens inside entities before deserialization.</param>
		/// <returns>The created entities.</returns>
		private List<T> CleanupAndConvertInsertionTokens<T>(IEnumerable<(Guid ID, JToken Token)> inserts, Func<Guid, T> findId, Func<string, GarvetroPropertyDescriptor<T>> propertyDescriptorExtractor = null, Func<T, List<PropertyValuePair<T>>, IEnumerable<(PropertyValuePair<T> Property, Boolean IsChange)>> willUpdateMultiUserChanges = null, Action<JToken> specialCasesHandler = null) where T : GarvetroEntity
		{
			IEnumerable<(Guid ID, JToken Token)> ourInserts;

			lock (this.Project.PersistenceManager.LiveMapLockingObj)
			{
				if (willUpdateMultiUserChanges != null)
					this.CleanupInsertTokens(inserts, propertyDescriptorExtractor, willUpdateMultiUserChanges);

				var dirtyEntities = this.Project.PersistenceManager.ChangeMap.Select(p => new { Entity = p.Key as T, Change = p.Value }).Where(r => r.Entity != null).Select(r => r.Entity.Id)
					.Concat(this.Project.PersistenceManager.LiveMap.Select(p => new { Entity = p.Key as T, Change = p.Value }).Where(r => r.Entity != null).Select(r => r.Entity.Id));

				ourInserts = inserts.GroupJoin(dirtyEntities, i => i.ID, k => k, (value, keys) => (value, keys)).Where(p => p.keys.Any() is false).Select(p => p.value).ToList();
			}

			return ourInserts.Select(r => (Token: r, Entity: this.CreateEntity<T>(r.Token, specialCasesHandler))).Select(r =>
			{
				return r.Entity;
			}).ToList();
		}

		#region handler methods

		private T CreateEntity<T>(JToken token, Action<JToken> specialCasesHandler = null) where T : GarvetroEntity
		{
			if (specialCasesHandler != null)
			{
				specialCasesHandler(token);
			}

			return token.ToObject<T>(Serializer);
		}

		#endregion
	}
}
