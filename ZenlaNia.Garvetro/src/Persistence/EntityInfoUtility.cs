/*
 * Records which properties of a Breeze EntityInfo count as changed, using the keys of its
 * OriginalValuesMap: a property is dirty exactly when its name is a key. Enum overloads pass the
 * enum's name to the string overloads. The setters create the map on first use, so callers need
 * not create it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Breeze.ContextProvider;

namespace ZenlaNia.Garvetro.Persistence
{
    internal static class EntityInfoUtility
    {
        #region Methods

        public static bool IsDirty(this EntityInfo entityInfo, Enum property) => entityInfo.IsDirty(property.ToString());

        /// <summary>
        /// Returns false when the map is null, so an entity with no recorded original values
        /// reports nothing as dirty.
        /// </summary>
        public static bool IsDirty(this EntityInfo entityInfo, string property) => entityInfo.OriginalValuesMap != null && entityInfo.OriginalValuesMap.ContainsKey(property);

        public static void SetDirty(this EntityInfo entityInfo, Enum property, object value = null) => entityInfo.SetDirty(property.ToString(), value);

        public static void SetDirty(this EntityInfo entityInfo, string property, object value = null)
        {
            if (entityInfo.OriginalValuesMap == null)
                entityInfo.OriginalValuesMap = new Dictionary<string, object>();

            // The indexer overwrites any existing entry, so marking the same property twice keeps
            // only the last value.
            entityInfo.OriginalValuesMap[property] = value;
        }

        public static void SetDirty(this EntityInfo entityInfo, IEnumerable<Enum> properties)
        {
            var stringProperties = properties.Select(property => property.ToString());
            entityInfo.SetDirty(stringProperties);
        }

        public static void SetDirty(this EntityInfo entityInfo, IEnumerable<string> properties)
        {
            foreach (var property in properties)
            {
                // The map is created only once a property is actually seen, so an empty sequence
                // leaves a null map null.
                if (entityInfo.OriginalValuesMap == null)
                    entityInfo.OriginalValuesMap = new Dictionary<string, object>();

                entityInfo.OriginalValuesMap[property] = null;
            }
        }

        public static void ClearDirty(this EntityInfo entityInfo, Enum property) => entityInfo.ClearDirty(property.ToString());

        public static void ClearDirty(this EntityInfo entityInfo, string property)
        {
            if (entityInfo.OriginalValuesMap != null)
                entityInfo.OriginalValuesMap.Remove(property);
        }

        #endregion
    }
}
