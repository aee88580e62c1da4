using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Collections
{
	/// <summary>The untyped view of a collection change, carried as a trigger by property changes.</summary>
	public interface ICollectionChangedEventArgs
	{
		CollectionChangeType ChangeType { get; }
		bool HasRecords { get; }
	}

	/// <summary>One item that a collection change concerns.</summary>
	public class CollectionChangeRecord<T>
	{
		public CollectionChangeRecord(T item, int oldIndex, int newIndex, object trigger = null)
		{
			Item = item;
			OldIndex = oldIndex;
			NewIndex = newIndex;
			Trigger = trigger;
		}

		public T Item { get; }
		/// <summary>Index before the change; -1 for an addition.</summary>
		public int OldIndex { get; }
		/// <summary>Index after the change; -1 for a removal.</summary>
		public int NewIndex { get; }
		/// <summary>The change (e.g. a property change of the item) that caused this record, if any.</summary>
		public object Trigger { get; }
	}

	public class CollectionChangedEventArgs<T> : EventArgs, ICollectionChangedEventArgs
	{
		public CollectionChangedEventArgs(CollectionChangeType changeType, IEnumerable<CollectionChangeRecord<T>> records)
		{
			ChangeType = changeType;
			Records = (records ?? Enumerable.Empty<CollectionChangeRecord<T>>()).ToList();
		}

		public CollectionChangeType ChangeType { get; }
		public List<CollectionChangeRecord<T>> Records { get; }
		public bool HasRecords => Records.Count != 0;
		/// <summary>The property whose change caused the first record (of a refresh), or null.</summary>
		public IPropertyDescriptor FirstRecordTriggerProperty => HasRecords ? (Records[0].Trigger as IPropertyChangedEventArgs)?.Property : null;
	}

	public delegate void CollectionChangedEventHandler<T>(object sender, CollectionChangedEventArgs<T> e);
}
