/*
 * Records which clone belongs to which original entity, in one of two stores. Add puts originals
 * that are GarvetroKeyedEntity into a case-insensitive map under their Key, and all others into
 * the base dictionary under the original instance itself, while also collecting every original's
 * Id. GetClone and HasClone check the same store that Add would have picked. For a non-keyed
 * Category they do not look up the instance; instead they scan all entries and match on the
 * category path, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro 
{
	internal class CloneSetCollection<T> : Dictionary<T, T>, ICloneSetCollection where T : GarvetroEntity, IGarvetroEntity<T>
	{
		#region Variables

		/// <summary>
		/// Clones of keyed originals, indexed by Key with OrdinalIgnoreCase, so keys "ABC" and
		/// "abc" share one slot and the later Add replaces the earlier clone.
		/// </summary>
		private Dictionary<string, T> _keyDictionary = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
	    /// <summary>
	    /// Collects the Id of each original passed to Add, keyed or not; a HashSet keeps one copy
	    /// of repeated Ids.
	    /// </summary>
	    private HashSet<Guid> _ids = new HashSet<Guid>();

        #endregion

		#region Constructors

		public CloneSetCollection()
		{
		    
		}

		#endregion

		#region Properties

		public HashSet<Guid> Ids => _ids;

	    #endregion

		#region ICloneSetCollection Implementation

		public Type ItemType => typeof(T);

	    /// <summary>
	    /// The keyed/non-keyed test here must match the one in GetClone and HasClone, or lookups
	    /// would search the wrong store; indexer assignment overwrites an existing entry instead of
	    /// throwing.
	    /// </summary>
	    public void Add(T original, T clone)
		{
		    _ids.Add(original.Id);

		    var key = original as GarvetroKeyedEntity;
			if (key == null)
				this[original] = clone;
			else
				_keyDictionary[key.Key] = clone;
		}

		public virtual T GetClone(T original)
		{
			var key = original as GarvetroKeyedEntity;
			if (key == null)
			{
				T clone;

				// Categories are matched by GetPath(false) with OrdinalIgnoreCase, taking the
				// first entry whose path matches, e.g. "Science/Physics" finds an entry stored as
				// "science/physics"; FirstOrDefault yields null when none matches.
				if (original is Category category)
				{
					var keyValuePair = this.Select(pair => new { pair, cloneCategory = pair.Key as Category }).Where(a => a.cloneCategory.GetPath(false).Equals(category.GetPath(false), StringComparison.OrdinalIgnoreCase)).Select(a => a.pair.Value).FirstOrDefault();
					clone = keyValuePair;
				} else
                if (!TryGetValue(original, out clone))
					return null;

			    return clone;
			}
			else
			{
				T clone;
				if (!_keyDictionary.TryGetValue(key.Key, out clone))
					return null;
				return clone;
			}
		}

		public bool HasClone(T original)
		{
			var key = original as GarvetroKeyedEntity;
			if (key == null)
			{
				T clone;
				if (original is Category category)
				{
					var match = this.Select(keyValuePair => new { keyValuePair, cloneCategory = keyValuePair.Key as Category }).Where(a => a.cloneCategory.GetPath(false).Equals(category.GetPath(false), StringComparison.OrdinalIgnoreCase)).Select(a => a.keyValuePair).FirstOrDefault();
					// KeyValuePair is a struct, so an empty match comes back as the default pair
					// rather than null, and comparing against that default is how "not found" is
					// detected.
					if (match.Equals(default(KeyValuePair<T, T>)))
						return false;
					clone = match.Value;
				}
				else
					if (!TryGetValue(original, out clone))
					return false;

				// A clone stored as null counts as no clone, so HasClone is true only when a
				// non-null clone exists.
				if (clone == null)
					return false;

			    return true;
			}
			else
			{
				T clone;
				if (!_keyDictionary.TryGetValue(key.Key, out clone))
					return false;

				if (clone == null)
					return false;

			    return true;
			}

		}

        #endregion
	}
}
