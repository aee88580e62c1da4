using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
	public sealed partial class Project
	{
		/// <summary>Raised when the project's unsaved changes changed other than by an entity's own edit (the cloud multi-user sync took some back).</summary>
		public event EventHandler Changed;

		/// <summary>Tells that the unsaved changes changed: raises <see cref="Changed"/>.</summary>
		internal void SetChangedAndExecuteOnChanged() => Changed?.Invoke(this, EventArgs.Empty);

		/// <summary>
		/// Makes the knowledge items of the ids (Guids, or their text separated by ';') the ones whose list (<paramref name="listOf"/>:
		/// their keywords, their categories) holds <paramref name="entity"/>, as another user saved the entity's knowledge items.
		/// </summary>
		internal void SetKnowledgeItemsOf<T>(T entity, object ids, Func<KnowledgeItem, GarvetroEntityCollection<T>> listOf) where T : GarvetroEntity
		{
			var wanted = new HashSet<Guid>(GuidUtility.ToGuids(ids) ?? new List<Guid>());
			foreach (var item in AllKnowledgeItems.ToList())
			{
				var list = listOf(item);
				if (wanted.Contains(item.Id) && !list.Contains(entity)) list.Add(entity);
				else if (!wanted.Contains(item.Id) && list.Contains(entity)) list.Remove(entity);
			}
		}
	}
}
