using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro.Comparers
{
	/// <summary>
	/// Compares two collections by their items alone: equal when they hold the same items the same number of times,
	/// in any order (a list of ids read back from a change map against the entity's current list). Null equals only null.
	/// </summary>
	public sealed class SimpleCollectionComparer<T> : IEqualityComparer<IEnumerable<T>>
	{
		public static SimpleCollectionComparer<T> Default { get; } = new SimpleCollectionComparer<T>(EqualityComparer<T>.Default);

		readonly IEqualityComparer<T> _itemComparer;

		public SimpleCollectionComparer(IEqualityComparer<T> itemComparer)
		{
			_itemComparer = itemComparer;
		}

		public bool Equals(IEnumerable<T> x, IEnumerable<T> y)
		{
			if (ReferenceEquals(x, y)) return true;
			if (x == null || y == null) return false;
			var counts = new Dictionary<T, int>(_itemComparer);
			var nulls = 0;
			foreach (var item in x)
			{
				if (item == null) { nulls++; continue; }
				counts.TryGetValue(item, out var count);
				counts[item] = count + 1;
			}
			foreach (var item in y)
			{
				if (item == null) { if (--nulls < 0) return false; continue; }
				if (!counts.TryGetValue(item, out var count) || count == 0) return false;
				counts[item] = count - 1;
			}
			return nulls == 0 && counts.Values.All(count => count == 0);
		}

		public int GetHashCode(IEnumerable<T> obj)
		{
			if (obj == null) return 0;
			// Order-independent, so that equal collections hash alike.
			var hash = 0;
			foreach (var item in obj) hash ^= item == null ? 0 : _itemComparer.GetHashCode(item);
			return hash;
		}
	}
}
