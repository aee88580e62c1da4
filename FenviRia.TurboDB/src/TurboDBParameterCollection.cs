/*
 * Stores command parameters in an ArrayList and implements IDataParameterCollection over it, with
 * typed indexers and Add overloads alongside the untyped IList members. Lookup by name is a linear
 * search for the first exact, case-sensitive match. When no parameter has the name, name-based
 * reads return null, and name-based writes and removals do nothing. Enumeration hands the live
 * list to TurboDBParameterEnumerator.
 */
#region using directives
using System;
using System.Collections;
using System.Data;
#endregion

namespace FenviRia.TurboDB
{
    public sealed class TurboDBParameterCollection : MarshalByRefObject, IDataParameterCollection
    {

        private ArrayList items;

        public TurboDBParameterCollection()
        {
            // Ten is only the initial capacity; the list grows as parameters are added.
            this.items = new ArrayList(10);
        }

        object IList.this[int index]
        {
            get
            {
                return (TurboDBParameter)this.items[index];
            }
            set
            {
                // Stores the value as given, while the getters cast each item back to
                // TurboDBParameter, so any other object stored here fails with
                // InvalidCastException when read.
                this.items[index] = value;
            }
        }

        public TurboDBParameter this[int index]
        {
            get
            {
                return (TurboDBParameter)this.items[index];
            }
            set
            {
                this.items[index] = value;
            }
        }

        object IDataParameterCollection.this[string parameterName]
        {
            get
            {
                int idx = IndexOf(parameterName);
                if (idx >= 0)
                {
                    return (TurboDBParameter)this.items[idx];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // An unknown name leaves the collection unchanged instead of adding the value.
                int idx = IndexOf(parameterName);
                if (idx >= 0)
                {
                    this.items[idx] = value;
                }
            }
        }

        public TurboDBParameter this[string parameterName]
        {
            get
            {
                int idx = IndexOf(parameterName);
                if (idx >= 0)
                {
                    return (TurboDBParameter)this.items[idx];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                int idx = IndexOf(parameterName);
                if (idx >= 0)
                {
                    this.items[idx] = value;
                }
            }
        }

        /// <summary>
        /// Adds the TurboDBParameter value to the TurboDBParameterCollection.
        /// </summary>
        public TurboDBParameter Add(TurboDBParameter value)
        {
            // Returns the same object so calls can chain; names may repeat, and name lookup then
            // finds the first.
            this.items.Add(value);
            return value;
        }

        /// <summary>
        /// Adds a TurboDBParameter using the parameter name and value of the value object specified.
        /// </summary>
        public TurboDBParameter Add(string name, object value)
        {
            // Builds the parameter from name and value and returns it so the caller can set
            // further properties.
            TurboDBParameter p = new TurboDBParameter(name, value);
            this.items.Add(p);
            return p;
        }

        /// <summary>
        /// Adds a TurboDBParameter using the parameter name and the dbtype.
        /// </summary>
        public TurboDBParameter Add(string name, TurboDBType dbType)
        {
            TurboDBParameter p = new TurboDBParameter(name, dbType);
            this.items.Add(p);
            return p;
        }

        /// <summary>
        /// Adds a TurboDBParameter using the parameter name, the dbtype and the size
        /// </summary>
        public TurboDBParameter Add(string name, TurboDBType dbType, int size)
        {
            TurboDBParameter p = new TurboDBParameter(name, dbType, size);
            this.items.Add(p);
            return p;
        }

        /// <summary>
        /// Adds a TurboDBParameter using the parameter name, the dbtype and the size and the source column.
        /// </summary>
        public TurboDBParameter Add(string name, TurboDBType dbType, int size,
            string sourceColumn)
        {
            TurboDBParameter p = new TurboDBParameter(name, dbType, size, sourceColumn);
            this.items.Add(p);
            return p;
        }



        /// <summary>
        /// Gets a value indicating whether a TurboDBParameter with the specified parameter name exists in the collection.
        /// </summary>
        public bool Contains(string parameterName)
        {
            return ((IndexOf(parameterName) >= 0));
        }

        public int IndexOf(string parameterName)
        {
            int index = -1;

            // Walks items in order and stops at the first equal name, e.g. with items named "a",
            // "b", "a", IndexOf("a") is 0; returns -1 when nothing matches or the list is empty.
            for (int i = 0; i < this.items.Count; i++)
            {
                if (this[i].ParameterName == parameterName)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        public void RemoveAt(string parameterName)
        {
            // An unknown name is a no-op; with duplicate names only the first is removed.
            int idx = IndexOf(parameterName);
            if (idx >= 0)
            {
                RemoveAt(idx);
            }
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public int Add(object value)
        {
            // Untyped IList add; returns the new item's index, e.g. 0 for the first item.
            return this.items.Add(value);
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public bool Contains(object value)
        {
            // The object-based members use the ArrayList's Equals-based checks, unlike the
            // name-based overloads.
            return this.items.Contains(value);
        }

        public int IndexOf(object value)
        {
            return this.items.IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            this.items.Insert(index, value);
        }

        public void Remove(object value)
        {
            this.items.Remove(value);
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        /// <summary>
        /// The collection takes no locks of its own.
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }
        public object SyncRoot
        {
            get { return null; }
        }

        public void CopyTo(Array array, int index)
        {
            this.items.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            // Each call returns a fresh enumerator over the same list, so items added or removed
            // during enumeration are seen at once.
            return new TurboDBParameterEnumerator(this.items);
        }
    }
}
