using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Collections
{
	public static class CollectionUtility
	{
		/// <summary>Builds a dictionary from alternating keys and values: { key1, value1, key2, value2, ... }.</summary>
		public static IDictionary<string, string> ToDictionary(object[] keysAndValues)
		{
			if (keysAndValues.Length % 2 != 0) throw new ArgumentException("Keys and values must come in pairs.", nameof(keysAndValues));
			var dictionary = new Dictionary<string, string>();
			for (var i = 0; i < keysAndValues.Length; i += 2)
			{
				dictionary[keysAndValues[i].ToString()] = keysAndValues[i + 1]?.ToString();
			}
			return dictionary;
		}

		/// <summary>Joins the items' string forms with the separator.</summary>
		public static string ToString<T>(IEnumerable<T> collection, string separator)
		{
			return string.Join(separator, collection.Select(item => item?.ToString()));
		}

		/// <summary>Removes all items that match; a <see cref="NotificationCollection{T}"/> reports them in one change.</summary>
		public static int RemoveAll<T>(ICollection<T> collection, Func<T, bool> match)
		{
			var toRemove = collection.Where(match).ToList();
			if (collection is NotificationCollection<T> notificationCollection)
			{
				notificationCollection.RemoveRange(toRemove);
			}
			else
			{
				foreach (var item in toRemove) collection.Remove(item);
			}
			return toRemove.Count;
		}
	}
}
