// Stand-in for ManagedEsent's PersistentDictionary (an ESENT database in a folder; Windows only, and no registry serves
// the package here). Written from its one caller, EsentSettingsStore: a dictionary of the folder, opened, read or
// changed, and written back to a file in that folder when it is disposed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.Isam.Esent.Collections.Generic
{
	public class PersistentDictionary<TKey, TValue> : IDisposable
	{
		const string FileName = "PersistentDictionary.txt";
		const string NullValue = "-";

		readonly string _path;
		readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
		bool _changed;

		public PersistentDictionary(string directory)
		{
			Directory.CreateDirectory(directory);
			_path = Path.Combine(directory, FileName);
			if (!File.Exists(_path)) return;
			foreach (var line in File.ReadAllLines(_path))
			{
				var tab = line.IndexOf('\t');
				if (tab < 0) continue;
				var value = line.Substring(tab + 1);
				_items[Parse<TKey>(Uri.UnescapeDataString(line.Substring(0, tab)))] = value == NullValue ? default : Parse<TValue>(Uri.UnescapeDataString(value.Substring(1)));
			}
		}

		public TValue this[TKey key]
		{
			get => _items[key];
			set
			{
				_items[key] = value;
				_changed = true;
			}
		}

		public bool ContainsKey(TKey key) => _items.ContainsKey(key);

		public bool Remove(TKey key)
		{
			var removed = _items.Remove(key);
			_changed |= removed;
			return removed;
		}

		public void Dispose()
		{
			if (!_changed) return;
			File.WriteAllLines(_path, _items.Select(item => Uri.EscapeDataString(Format(item.Key)) + "\t" +
				(item.Value == null ? NullValue : "=" + Uri.EscapeDataString(Format(item.Value)))));
			_changed = false;
		}

		static string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

		static T Parse<T>(string text) => (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
	}
}
