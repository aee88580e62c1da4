using System.Collections;
using System.Collections.Generic;

namespace ZenlaNia.Collections
{
	/// <summary>A thread-safe collection that only its subclass may change; enumeration works on a snapshot.</summary>
	public class ConcurrentCollection<T> : IEnumerable<T>
	{
		readonly List<T> _items = new List<T>();
		readonly object _lock = new object();

		public int Count { get { lock (_lock) return _items.Count; } }

		protected void AddProtected(T item)
		{
			lock (_lock) _items.Add(item);
		}

		protected bool RemoveProtected(T item)
		{
			// Only the first equal item is removed.
			lock (_lock) return _items.Remove(item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			List<T> snapshot;
			// The copy is taken under the lock, and enumeration runs without it. Adds and removes
			// made later don't disturb the enumerator and aren't seen by it.
			lock (_lock) snapshot = new List<T>(_items);
			return snapshot.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
