using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    public class PlaceholderEntryCollection : List<PlaceholderEntry>
    {
        public PlaceholderEntryCollection() { }

        /// <summary>
        /// The entries are copied in at construction, so later changes to the source sequence do
        /// not show here.
        /// </summary>
        public PlaceholderEntryCollection(IEnumerable<PlaceholderEntry> entries) : base(entries) { }
    }
}
