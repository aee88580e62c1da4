/*
 * Stores setting properties by name in a Hashtable whose keys compare case-insensitively under the
 * current culture, so "Color" and "color" are one entry. Add, Remove and Clear throw
 * NotSupportedException once SetReadOnly has been called, and that flag cannot be cleared. Clone
 * gives a shallow copy of the table that starts out writable.
 */
using System;
using System.Collections;

namespace ZenlaNia.Garvetro.Settings
{
    public class GarvetroSettingsPropertyCollection : IEnumerable, ICloneable, ICollection
    {
        private Hashtable _hashtable;
        private bool _readOnly;

        internal GarvetroSettingsPropertyCollection()
        {
            _hashtable = new Hashtable(10, StringComparer.CurrentCultureIgnoreCase);
        }

        private GarvetroSettingsPropertyCollection(Hashtable h)
        {
            _hashtable = (Hashtable)h.Clone();
        }

        /// <summary>
        /// Returns null for an unknown name rather than throwing.
        /// </summary>
        internal GarvetroSettingsProperty this[string name] => _hashtable[name] as GarvetroSettingsProperty;

        internal void Add(GarvetroSettingsProperty property)
        {
            if (_readOnly) throw new NotSupportedException();
            // Keyed on property.Name; Hashtable.Add throws ArgumentException when an entry with
            // the same name, ignoring case, is already present.
            _hashtable.Add(property.Name, property);
        }

        internal void Clear()
        {
            if (_readOnly) throw new NotSupportedException();
            _hashtable.Clear();
        }

        public object Clone()
        {
            return new GarvetroSettingsPropertyCollection(_hashtable);
        }

        public IEnumerator GetEnumerator()
        {
            // Yields the properties themselves, not key/value pairs, in the Hashtable's order,
            // which is not the order of insertion.
            return _hashtable.Values.GetEnumerator();
        }

        internal void Remove(string name)
        {
            if (_readOnly) throw new NotSupportedException();
            // An unknown name is a no-op rather than an error.
            if ((GarvetroSettingsProperty)_hashtable[name] == null) return;
            _hashtable.Remove(name);
        }

        internal void SetReadOnly()
        {
            if (_readOnly) return;
            _readOnly = true;
        }

        public int Count => _hashtable.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => this;

        public void CopyTo(Array array, int index)
        {
            _hashtable.Values.CopyTo(array, index);
        }
    }
}
