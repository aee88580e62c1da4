using System;
using System.Collections.Generic;
using System.Linq;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// All entity links of a project, with lookup by source and by target. The linked entities are told of each
	/// link that is added or removed (<see cref="IGarvetroEntity.EntityLinkChanged"/>).
	/// </summary>
	[Serializable]
	public sealed class EntityLinkCollection : ProjectEntityCollection<EntityLink>
	{
		readonly Dictionary<IGarvetroEntity, List<EntityLink>> _bySource = new Dictionary<IGarvetroEntity, List<EntityLink>>();
		readonly Dictionary<IGarvetroEntity, List<EntityLink>> _byTarget = new Dictionary<IGarvetroEntity, List<EntityLink>>();

		internal EntityLinkCollection(Project project) : base(project) { }

		/// <summary>The links whose source is <paramref name="source"/>.</summary>
		public List<EntityLink> FindLinksForSource(IGarvetroEntity source) => Find(_bySource, source);

		/// <summary>The links whose target is <paramref name="target"/>.</summary>
		public List<EntityLink> FindLinksForTarget(IGarvetroEntity target) => Find(_byTarget, target);

		/// <summary>Moves a link in the source lookup before its source changes to <paramref name="newSource"/>.</summary>
		internal void ChangeSource(IGarvetroEntity newSource, EntityLink entityLink)
		{
			if (!Contains(entityLink)) return;
			Unindex(_bySource, entityLink.Source, entityLink);
			Index(_bySource, newSource, entityLink);
		}

		/// <summary>Moves a link in the target lookup before its target changes to <paramref name="newTarget"/>.</summary>
		internal void ChangeTarget(IGarvetroEntity newTarget, EntityLink entityLink)
		{
			if (!Contains(entityLink)) return;
			Unindex(_byTarget, entityLink.Target, entityLink);
			Index(_byTarget, newTarget, entityLink);
		}

		protected override void OnAfterInsert(int index, EntityLink item)
		{
			Index(_bySource, item.Source, item);
			Index(_byTarget, item.Target, item);
			base.OnAfterInsert(index, item);
		}

		protected override void OnAfterRemove(EntityLink item)
		{
			Unindex(_bySource, item.Source, item);
			Unindex(_byTarget, item.Target, item);
			base.OnAfterRemove(item);
		}

		protected override void OnAfterInitializeBulk()
		{
			_bySource.Clear();
			_byTarget.Clear();
			foreach (var item in this)
			{
				Index(_bySource, item.Source, item);
				Index(_byTarget, item.Target, item);
			}
			base.OnAfterInitializeBulk();
		}

		protected override void OnCollectionChanged(CollectionChangedEventArgs<EntityLink> e)
		{
			base.OnCollectionChanged(e);
			foreach (var record in e.Records)
			{
				record.Item.Source?.EntityLinkChanged(record.Item, e);
				record.Item.Target?.EntityLinkChanged(record.Item, e);
			}
		}

		static List<EntityLink> Find(Dictionary<IGarvetroEntity, List<EntityLink>> lookup, IGarvetroEntity entity)
		{
			if (entity == null || !lookup.TryGetValue(entity, out var links)) return new List<EntityLink>();
			return links.ToList();
		}

		static void Index(Dictionary<IGarvetroEntity, List<EntityLink>> lookup, IGarvetroEntity entity, EntityLink link)
		{
			if (entity == null) return;
			if (!lookup.TryGetValue(entity, out var links)) lookup[entity] = links = new List<EntityLink>();
			if (!links.Contains(link)) links.Add(link);
		}

		static void Unindex(Dictionary<IGarvetroEntity, List<EntityLink>> lookup, IGarvetroEntity entity, EntityLink link)
		{
			if (entity == null || !lookup.TryGetValue(entity, out var links)) return;
			links.Remove(link);
			if (links.Count == 0) lookup.Remove(entity);
		}
	}
}
