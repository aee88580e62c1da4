using System.Collections;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The bibliography: one citation per cited reference, in bibliography order.
    /// </summary>
    public class BibliographyCitationCollection : IEnumerable<BibliographyCitation>
    {
        readonly List<BibliographyCitation> _items = new List<BibliographyCitation>();

        public int Count
        {
            get { return _items.Count; }
        }

        public BibliographyCitation this[int index]
        {
            get { return _items[index]; }
        }

        internal List<BibliographyCitation> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// The position of the reference's citation in this list; -1 if it is not cited.
        /// </summary>
        public int IndexOf(Reference reference)
        {
            return _items.FindIndex(item => item.Reference == reference);
        }

        /// <summary>
        /// The number the reference has in the printed bibliography (1 for the first entry; entries
        /// without bibliography entry are not counted); -1 if it has none.
        /// </summary>
        public int IndexInBibliographyOf(Reference reference)
        {
            int number = 0;
            foreach (var item in _items)
            {
                if (item.NoBib.GetValueOrDefault(false)) continue;
                number++;
                if (item.Reference == reference) return number;
            }
            return -1;
        }

        public IEnumerator<BibliographyCitation> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
