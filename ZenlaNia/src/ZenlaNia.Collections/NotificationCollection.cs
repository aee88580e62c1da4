using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Collections
{
	/// <summary>
	/// A list that reports each change through <see cref="CollectionChanged"/>. It can keep its items sorted
	/// (by their <see cref="IComparable{T}"/> order, re-sorting an item after it reports a property change
	/// unless the item suppresses that), reject duplicates and nulls, and forward item property changes.
	/// Subclasses hook in through the virtual OnBefore/OnAfter methods.
	/// </summary>
	[Serializable]
	public class NotificationCollection<T> : IList<T>, IReadOnlyList<T>, IList
	{
		static readonly bool _itemsAreComparable = typeof(IComparable<T>).IsAssignableFrom(typeof(T)) || typeof(IComparable).IsAssignableFrom(typeof(T));
		readonly List<T> _items = new List<T>();
		bool _sorted;
		IComparer<T> _comparer;
		readonly bool _allowDuplicates;
		readonly bool _observeItems;
		readonly bool _allowNull;
		int _suspendCount;
		bool _changedWhileSuspended;

		[field: NonSerialized]
		public event CollectionChangedEventHandler<T> CollectionChanged;

		/// <summary>Raised when an item of the collection reports a property change (only if items are observed).</summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler<T> ItemPropertyChanged;

		#region Constructors

		public NotificationCollection() : this(false, false, false, false) { }

		/// <param name="sorted">Keep the items in their natural order.</param>
		/// <param name="allowDuplicates">Allow the same item more than once; otherwise a second add is ignored.</param>
		/// <param name="observeItems">Listen to the items' property changes (re-sort, <see cref="ItemPropertyChanged"/>).</param>
		/// <param name="allowNull">Allow null items.</param>
		public NotificationCollection(bool sorted, bool allowDuplicates, bool observeItems, bool allowNull)
		{
			_sorted = sorted;
			_allowDuplicates = allowDuplicates;
			_observeItems = observeItems;
			_allowNull = allowNull;
		}

		public NotificationCollection(bool sorted, bool allowDuplicates, bool observeItems, bool allowNull, IEnumerable<T> collection)
			: this(sorted, allowDuplicates, observeItems, allowNull)
		{
			if (collection != null) InsertItemRange(0, collection, true);
		}

		#endregion

		#region Properties

		protected IList<T> Items => _items;
		public int Count => _items.Count;
		public bool IsSorted => _sorted;

		/// <summary>Keep the items sorted by <see cref="Comparer"/>; switching it on sorts them now.</summary>
		public bool AutoSort
		{
			get => _sorted;
			set
			{
				if (_sorted == value) return;
				_sorted = value;
				if (value && IsComparable) Sort(Comparer);
			}
		}

		/// <summary>The order of a sorted collection: the items' natural order unless another comparer is set.</summary>
		public IComparer<T> Comparer
		{
			get => _comparer ?? Comparer<T>.Default;
			set => _comparer = value;
		}
		public bool AllowDuplicates => _allowDuplicates;
		public bool IsNotificationSuspended => _suspendCount > 0;
		public bool IsReadOnly => false;

		public T this[int index]
		{
			get => _items[index];
			set
			{
				if (index < Count) RemoveItem(index);
				InsertItem(index, value, true);
			}
		}

		#endregion

		#region Public methods

		public void Add(T item) => InsertItem(Count, item, true);

		public void AddRange(IEnumerable<T> collection) => InsertItemRange(Count, collection, true);

		public void Insert(int index, T item) => InsertItem(index, item, true);

		public bool Remove(T item)
		{
			var index = IndexOf(item);
			if (index < 0) return false;
			RemoveItem(index);
			return true;
		}

		public void RemoveAt(int index) => RemoveItem(index);

		/// <summary>Removes the given items with one change notification.</summary>
		public virtual void RemoveRange(IEnumerable<T> collection)
		{
			var records = new List<CollectionChangeRecord<T>>();
			foreach (var item in collection.ToList())
			{
				var index = IndexOf(item);
				if (index < 0) continue;
				OnBeforeRemove(item);
				_items.RemoveAt(index);
				Observe(item, false);
				OnAfterRemove(item);
				records.Add(new CollectionChangeRecord<T>(item, index, -1));
			}
			if (records.Count != 0) RaiseCollectionChanged(CollectionChangeType.Remove, records);
		}

		public int RemoveAll(Predicate<T> match)
		{
			var toRemove = _items.Where(item => match(item)).ToList();
			RemoveRange(toRemove);
			return toRemove.Count;
		}

		/// <summary>Makes the collection hold the given items (in their order, unless it is sorted), changing only what differs.</summary>
		public void ReplaceBy(IEnumerable<T> items)
		{
			var target = items.ToList();
			RemoveRange(_items.Where(item => !target.Contains(item)).ToList());
			for (var i = 0; i < target.Count; i++)
			{
				var index = IndexOf(target[i]);
				if (index < 0) InsertItem(Math.Min(i, Count), target[i], true);
				else if (index != i && i < Count) Move(index, i);
			}
		}

		public void Clear()
		{
			if (Count == 0) return;
			var removed = _items.ToList();
			foreach (var item in removed) OnBeforeRemove(item);
			_items.Clear();
			foreach (var item in removed)
			{
				Observe(item, false);
				OnAfterRemove(item);
			}
			RaiseCollectionChanged(CollectionChangeType.CollectionCleared, removed.Select((item, i) => new CollectionChangeRecord<T>(item, i, -1)));
		}

		public virtual bool Contains(T item) => _items.Contains(item);

		public int IndexOf(T item) => _items.IndexOf(item);

		public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

		/// <summary>A sorted collection is gone through as it was when the loop began: a change of an item may move it meanwhile.</summary>
		public IEnumerator<T> GetEnumerator() => _sorted ? _items.ToList().GetEnumerator() : _items.GetEnumerator();

		/// <summary>Moves an item to a new position (ignored by sorted collections, whose order is given).</summary>
		public void Move(int oldIndex, int newIndex)
		{
			if (_sorted || oldIndex == newIndex) return;
			var item = _items[oldIndex];
			_items.RemoveAt(oldIndex);
			_items.Insert(newIndex, item);
			RaiseCollectionChanged(CollectionChangeType.Move, new[] { new CollectionChangeRecord<T>(item, oldIndex, newIndex) });
		}

		/// <summary>Moves an item to just after <paramref name="predecessor"/>; a null predecessor moves it to the front.</summary>
		public void Move(T item, T predecessor)
		{
			var oldIndex = IndexOf(item);
			if (oldIndex < 0) return;
			var newIndex = predecessor == null ? 0 : IndexOf(predecessor) + 1;
			if (newIndex > oldIndex) newIndex--;
			Move(oldIndex, newIndex);
		}

		public void Sort(Comparison<T> comparison)
		{
			_items.Sort(comparison);
			RaiseCollectionChanged(CollectionChangeType.Refresh, null);
		}

		public void Sort(IComparer<T> comparer)
		{
			_items.Sort(comparer);
			RaiseCollectionChanged(CollectionChangeType.Refresh, null);
		}

		/// <summary>Replaces the whole content without per-item hooks (loading); raises one refresh.</summary>
		public void InitializeBulk(IEnumerable<T> collection)
		{
			foreach (var item in _items) Observe(item, false);
			_items.Clear();
			if (collection != null)
			{
				foreach (var item in collection)
				{
					if (item == null && !_allowNull) continue;
					if (!_allowDuplicates && _items.Contains(item)) continue;
					_items.Add(item);
					Observe(item, true);
				}
			}
			if (_sorted && IsComparable) _items.Sort(Comparer);
			OnAfterInitializeBulk();
			RaiseCollectionChanged(CollectionChangeType.Refresh, null);
		}

		public void SuspendNotification() => _suspendCount++;

		public void ResumeNotification() => ResumeNotification(true, false);

		public void ResumeNotification(bool raiseRefresh) => ResumeNotification(raiseRefresh, false);

		/// <param name="raiseRefresh">Raise one refresh if anything changed while suspended.</param>
		/// <param name="resort">Sort a sorted collection again.</param>
		public void ResumeNotification(bool raiseRefresh, bool resort)
		{
			if (_suspendCount > 0) _suspendCount--;
			if (_suspendCount > 0) return;
			if (resort && _sorted && IsComparable) _items.Sort(Comparer);
			var changed = _changedWhileSuspended;
			_changedWhileSuspended = false;
			if (raiseRefresh && (changed || resort)) OnCollectionChanged(new CollectionChangedEventArgs<T>(CollectionChangeType.Refresh, null));
		}

		public string ToString(string separator) => string.Join(separator, _items.Select(item => item?.ToString()));

		#endregion

		#region Protected methods

		protected virtual void InsertItem(int index, T item, bool performChecks)
		{
			if (performChecks && !CanInsert(item)) return;
			if (_sorted) index = FindSortedIndex(item);
			OnBeforeInsert(index, item);
			_items.Insert(index, item);
			Observe(item, true);
			OnAfterInsert(index, item);
			RaiseCollectionChanged(CollectionChangeType.Add, new[] { new CollectionChangeRecord<T>(item, -1, index) });
			OnAfterInsertAfterChangeNotification(index, item);
		}

		protected virtual void InsertItemRange(int index, IEnumerable<T> collection, bool performChecks)
		{
			var inserted = new List<(int Index, T Item)>();
			foreach (var item in collection.ToList())
			{
				if (performChecks && !CanInsert(item)) continue;
				var at = _sorted ? FindSortedIndex(item) : Math.Min(index, Count);
				OnBeforeInsert(at, item);
				_items.Insert(at, item);
				Observe(item, true);
				OnAfterInsert(at, item);
				inserted.Add((at, item));
				if (!_sorted) index = at + 1;
			}
			if (inserted.Count == 0) return;
			RaiseCollectionChanged(CollectionChangeType.Add, inserted.Select(i => new CollectionChangeRecord<T>(i.Item, -1, _items.IndexOf(i.Item))));
			foreach (var i in inserted) OnAfterInsertAfterChangeNotification(i.Index, i.Item);
		}

		protected virtual void RemoveItem(int index)
		{
			var item = _items[index];
			OnBeforeRemove(item);
			_items.RemoveAt(index);
			Observe(item, false);
			OnAfterRemove(item);
			RaiseCollectionChanged(CollectionChangeType.Remove, new[] { new CollectionChangeRecord<T>(item, index, -1) });
		}

		protected virtual void OnBeforeInsert(int index, T item) { }
		protected virtual void OnAfterInsert(int index, T item) { }
		protected virtual void OnAfterInsertAfterChangeNotification(int index, T item) { }
		protected virtual void OnBeforeRemove(T item) { }
		protected virtual void OnAfterRemove(T item) { }
		protected virtual void OnAfterInitializeBulk() { }

		protected virtual void OnCollectionChanged(CollectionChangedEventArgs<T> e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		protected virtual void OnItemPropertyChanged(T sender, PropertyChangedEventArgs<T> e)
		{
			if (_sorted && !(sender is IResortAfterItemChange<T> resort && resort.SuppressResort(e))) Resort(sender, e);
			ItemPropertyChanged?.Invoke(sender, e);
		}

		/// <summary>Raises <see cref="CollectionChanged"/>, or notes the change while notifications are suspended.</summary>
		protected void RaiseCollectionChanged(CollectionChangeType changeType, IEnumerable<CollectionChangeRecord<T>> records)
		{
			if (IsNotificationSuspended)
			{
				_changedWhileSuspended = true;
				return;
			}
			OnCollectionChanged(new CollectionChangedEventArgs<T>(changeType, records));
		}

		#endregion

		#region Private methods

		bool IsComparable => _comparer != null || _itemsAreComparable;

		bool CanInsert(T item)
		{
			if (item == null && !_allowNull) throw new ArgumentNullException(nameof(item));
			return _allowDuplicates || !Contains(item);
		}

		int FindSortedIndex(T item)
		{
			// Items without an order are kept in the order they come.
			if (!IsComparable) return _items.Count;
			var comparer = Comparer;
			int lo = 0, hi = _items.Count;
			while (lo < hi)
			{
				var mid = (lo + hi) / 2;
				if (comparer.Compare(_items[mid], item) <= 0) lo = mid + 1;
				else hi = mid;
			}
			return lo;
		}

		void Resort(T item, PropertyChangedEventArgs<T> e)
		{
			var oldIndex = _items.IndexOf(item);
			if (oldIndex < 0) return;
			// An item still in order keeps its place.
			var comparer = Comparer;
			if (!IsComparable || ((oldIndex == 0 || comparer.Compare(_items[oldIndex - 1], item) <= 0) && (oldIndex == _items.Count - 1 || comparer.Compare(item, _items[oldIndex + 1]) <= 0))) return;
			_items.RemoveAt(oldIndex);
			var newIndex = FindSortedIndex(item);
			_items.Insert(newIndex, item);
			if (newIndex != oldIndex) RaiseCollectionChanged(CollectionChangeType.Move, new[] { new CollectionChangeRecord<T>(item, oldIndex, newIndex, e) });
		}

		void Observe(T item, bool observe)
		{
			if (!_observeItems || !(item is INotifyPropertyChanged<T> notifying)) return;
			// Unsubscribe first, so an item held twice is listened to once; a removed item that is
			// still held (duplicates) stays observed.
			notifying.PropertyChanged -= Item_PropertyChanged;
			if (observe || _items.Contains(item)) notifying.PropertyChanged += Item_PropertyChanged;
		}

		void Item_PropertyChanged(T sender, PropertyChangedEventArgs<T> e) => OnItemPropertyChanged(sender, e);

		#endregion

		#region IList

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		bool IList.IsFixedSize => false;
		bool ICollection.IsSynchronized => false;
		object ICollection.SyncRoot => ((ICollection)_items).SyncRoot;
		object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
		int IList.Add(object value) { Add((T)value); return IndexOf((T)value); }
		bool IList.Contains(object value) => value is T item && Contains(item);
		int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;
		void IList.Insert(int index, object value) => Insert(index, (T)value);
		void IList.Remove(object value) { if (value is T item) Remove(item); }
		void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

		#endregion
	}
}
