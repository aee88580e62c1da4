using System.Collections.Concurrent;

namespace ZenlaNia
{
	/// <summary>Helpers for the concurrent collections.</summary>
	public static class ConcurrentCollectionUtility
	{
		/// <summary>Removes the entry of the key, if there is one; true if it was there.</summary>
		public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.TryRemove(key, out _);
		}
	}
}
