using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
    #region Footnote

    /// <summary>
    /// Exposes one footnote group as a separately editable story range whose text positions are
    /// relative to the footnote alone.
    /// </summary>
    [Serializable]
    internal class Footnote : IStoryRange
    {
        #region Fields

        private FootnoteGroup _footnoteGroup;

        #endregion

        #region Construcors

        /// <summary>
        /// The back reference is set here so the group can return this wrapper as its story range;
        /// building a second wrapper for the same group would replace it.
        /// </summary>
        internal Footnote(FootnoteGroup footnoteGroup)
        {
            _footnoteGroup = footnoteGroup;
            footnoteGroup.Footnote = this;
        }

        #endregion

        #region Properties

        #region Document

        public RtfDocument Document
        {
            get { return _footnoteGroup.Root.Document; }
        }

        #endregion

        #region FootnoteGroup
        internal FootnoteGroup FootnoteGroup
        {
            get { return _footnoteGroup; }
        }
        #endregion

        #region Range

        /// <summary>
        /// Range length uses the group's full Text, which may differ from the Text property below,
        /// since that one is built from body text.
        /// </summary>
        public StaticRange Range
        {
            get { return new StaticRange(FootnoteGroup, 0, FootnoteGroup.Text.Length); }
        }

        #endregion

        #region Text

        public string Text
        {
            get { return _footnoteGroup.FootnoteText; }
        }

        #endregion

        #endregion

        #region Methods

        #region GetRange

        public StaticRange GetRange(int start, int end)
        {
            return new StaticRange(FootnoteGroup, start, end);
        }

        #endregion

        #region Reset
        /// <summary>
        /// Looks up the font number of the style named "footnote text" in the raw RTF and gives
        /// every font control word inside the footnote that number, nested groups included. If the
        /// style or a numeric font is not found, nothing changes.
        /// </summary>
        public void ResetFont()
        {
            var m = _footnoteTextFontRegex.Match(_footnoteGroup.Root.Document.Rtf);
            if (m.Success)
            {
                int fontNumber;
                if (int.TryParse(m.Groups["FootnoteTextFont"].Value, out fontNumber))
                {
                    ControlWord controlWord;
                    foreach (var sequence in _footnoteGroup.GetSequences(SequenceType.ControlWord, true))
                    {
                        controlWord = sequence as ControlWord;
                        if (controlWord != null && controlWord.ControlWordType == ControlWordType.F)
                        {
                            controlWord.Parameter = fontNumber;
                        }
                    }
                }
            }
        }
        #endregion

        #endregion

        #region IStoryRange

        IFormattableDocument IStoryRange.Document
        {
            get { return Document; }
        }

        IStaticRange IStoryRange.Range
        {
            get { return Range; }
        }

        StoryRangeType IStoryRange.StoryRangeType
        {
            get { return StoryRangeType.Footnote; }
        }

        string IStoryRange.Text
        {
            get { return Text; }
        }

        IStaticRange IStoryRange.GetRange(int start, int end)
        {
            return GetRange(start, end);
        }

        #endregion

        #region Static Fields

        /// <summary>
        /// Captures the digits after \f that come before "footnote text;}" with no closing brace
        /// between them, so the match stays inside one style entry. Matching ignores case.
        /// </summary>
        private static Regex _footnoteTextFontRegex = new Regex(@"\\f(?<FootnoteTextFont>\d+)[^\}]+?footnote text;}", RegexOptions.Singleline | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);

        #endregion
    }

    #endregion

    #region FootnoteCollection

    /// <summary>
    /// Lets callers see the footnotes as a list of IStoryRange while storing concrete Footnote
    /// items; the interface members cast each item to Footnote, so anything else passed in throws
    /// InvalidCastException.
    /// </summary>
    [Serializable]
    internal class FootnoteCollection : ReadOnlyCollection<Footnote>, IList<IStoryRange>
	{
        #region Constructors

        internal FootnoteCollection() : base(new List<Footnote>()) { }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the underlying list so the root can fill the collection even though it is
        /// read-only to the public.
        /// </summary>
        internal new IList<Footnote> Items
        {
            get { return base.Items; }
        }

        #endregion

        #region IList<IStoryRange>

        int IList<IStoryRange>.IndexOf(IStoryRange item)
        {
            return IndexOf((Footnote)item);
        }

        /// <summary>
        /// These mutating members go through the read-only base, so they throw
        /// NotSupportedException.
        /// </summary>
        void IList<IStoryRange>.Insert(int index, IStoryRange item)
        {
            ((IList<Footnote>)this).Insert(index, (Footnote)item);
        }

        void IList<IStoryRange>.RemoveAt(int index)
        {
            ((IList<Footnote>)this).RemoveAt(index);
        }

        IStoryRange IList<IStoryRange>.this[int index]
        {
            get { return this[index]; }
            set { ((IList<Footnote>)this)[index] = (Footnote)value; }
        }

        void ICollection<IStoryRange>.Add(IStoryRange item)
        {
            ((ICollection<Footnote>)this).Add((Footnote)item);
        }

        void ICollection<IStoryRange>.Clear()
        {
            ((ICollection<Footnote>)this).Clear();
        }

        bool ICollection<IStoryRange>.Contains(IStoryRange item)
        {
            return Contains((Footnote)item);
        }

        /// <summary>
        /// Copies into a temporary Footnote array of the same length, then copies the whole array
        /// across. Slots before arrayIndex are overwritten with null as well.
        /// </summary>
        void ICollection<IStoryRange>.CopyTo(IStoryRange[] array, int arrayIndex)
        {
            Footnote[] temp = new Footnote[array.Length];
            CopyTo(temp, arrayIndex);
            temp.CopyTo(array, 0);
        }

        bool ICollection<IStoryRange>.IsReadOnly
        {
            get { return ((ICollection<Footnote>)this).IsReadOnly; }
        }

        bool ICollection<IStoryRange>.Remove(IStoryRange item)
        {
            return ((ICollection<Footnote>)this).Remove((Footnote)item);
        }

        IEnumerator<IStoryRange> IEnumerable<IStoryRange>.GetEnumerator()
        {
            return new IStoryRangeEnumerator(GetEnumerator());
        }

        internal class IStoryRangeEnumerator : IEnumerator<IStoryRange>
        {
            private IEnumerator<Footnote> _innerEnumerator;

            internal IStoryRangeEnumerator(IEnumerator<Footnote> innerEnumerator)
            {
                _innerEnumerator = innerEnumerator;
            }

            public IStoryRange Current
            {
                get { return _innerEnumerator.Current; }
            }

            public void Dispose()
            {

            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return _innerEnumerator.MoveNext();
            }

            public void Reset()
            {
                _innerEnumerator.Reset();
            }
        }


        #endregion
    }
    #endregion
}
