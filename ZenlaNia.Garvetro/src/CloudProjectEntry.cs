/*
 * Holds the display data for one cloud project: name, key, description, colour scheme, offline
 * flag and optional data center. Entries are built directly, deserialized through
 * CloudProjectRole, or made from a local cache record when the project is known only offline.
 */
using System;

namespace ZenlaNia.Garvetro
{
    public class CloudProjectEntry
    {
        public String Name;
        public String Key;
        public String Description;
        public bool IsOffline;
        public Drawing.ColorSchemeIdentifier ColorSchemeIdentifier;
        public DataCenter? DataCenter;

        /// <summary>
        /// Leaves every field at its default; CloudProjectRole uses it so its serialized properties
        /// have an object to write into.
        /// </summary>
        internal CloudProjectEntry()
        {
        }

        public CloudProjectEntry(String name, String key, String description, Drawing.ColorSchemeIdentifier colorSchemeIdentifier = Drawing.ColorSchemeIdentifier.Blue, bool isOffline = false, DataCenter? dataCenter = null)
        {
            Name = name;
            Key = key;
            Description = description;
            IsOffline = isOffline;

            ColorSchemeIdentifier = colorSchemeIdentifier;

            DataCenter = dataCenter;
        }

        public static CloudProjectEntry FromCacheInfo(LocalProjectCacheInfo info)
        {
            // Marks the entry offline and puts the cache time, as text, in Description; the colour
            // scheme is Blue and DataCenter is null.
            return new CloudProjectEntry(info.Name, info.Key, info.CacheTime.ToString(), Drawing.ColorSchemeIdentifier.Blue, true);
        }
    }
}
