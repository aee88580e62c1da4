namespace System.Collections.Generic
{
	public static class DictionaryExtensions
	{
		/// <summary>Copies the entries into the dictionary; a key already there takes the new value.</summary>
		public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> entries)
		{
			if (entries == null)
				return;
			foreach (var entry in entries)
				dictionary[entry.Key] = entry.Value;
		}
	}
}
