/*
 * Models the nested tree of RTF groups. Each Group holds its child sequences (control words, plain
 * text, double-byte characters and subgroups) in document order and derives body text, emptiness,
 * keyword lookups and the Unicode skip count from them, falling back to Group's values where its
 * own are unset. Subclasses change how text is gathered: Deleted contributes nothing, Field and
 * Shape read only the group holding their fldrslt or shptxt word, and Fonttbl and FootnoteGroup
 * are always destinations. Root and FootnoteGroup act as story ranges. Each lazily builds a flat
 * list of text-bearing sequences and converts between character offsets in their joined text and
 * the sequences that produce them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;

namespace ZenlaNia.Garvetro.Citations.Rtf.Groups
{
    #region Group

    /// <summary>
    /// Base of every group node. Text collection walks its Sequences recursively, and each
    /// subclass's GroupType decides root-specific behaviour.
    /// </summary>
    [Serializable]
    abstract class Group : Sequence
	{
        #region Fields

        /// <summary>
        /// Stored destination flag. It is ignored for Root and by subclasses that override
        /// IsDestination.
        /// </summary>
        private bool _isDestination;
        /// <summary>
        /// A value of -1 means "not set". UcValue then falls back to Group's value, or to 1 at the
        /// root.
        /// </summary>
        private int _ucValue = -1;
        /// <summary>
        /// Children in document order. Sequences returns this list itself, so callers add children
        /// to it directly.
        /// </summary>
        private List<Sequence> _sequences;

        #endregion

        #region Constructors

        internal Group(Group parent) : base(parent)
        {
            _sequences = new List<Sequence>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fixed per subclass. IsDestination and UcValue compare it with Root, and ToString prints
        /// it.
        /// </summary>
        abstract internal GroupType GroupType
        {
            get;
        }

        /// <summary>
        /// Text of this group with destination groups skipped; see GetBodyText.
        /// </summary>
        internal virtual string BodyText
        {
            get
            {
                return GetBodyText(false);
            }
        }

        /// <summary>
        /// Looks only at direct children, because the search is not nested.
        /// </summary>
        public bool HasChildGroups
        {
            get
            {
                return GetSequences(SequenceType.Group, false).Any();
            }
        }

        /// <summary>
        /// Root never reports itself as a destination, whatever value was assigned.
        /// </summary>
        internal virtual bool IsDestination
        {
            #region Get

            get
            {
                if (GroupType == GroupType.Root)
                    return false;

                return _isDestination;
            }

            #endregion

            #region Set

            set
            {
                _isDestination = value;
            }

            #endregion
        }

        /// <summary>
        /// Any control word makes the group non-empty, even one with no text such as an Unspecific
        /// word. Plain text counts only when non-empty. Double-byte characters are ignored, so a
        /// group holding only those counts as empty. Subgroups are checked recursively.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                #region Iterate Sequences
                foreach (Sequence sequence in Sequences)
                {
                    switch (sequence.SequenceType)
                    {
                        case SequenceType.ControlWord:

                            return false;
                        case SequenceType.PlainText:

                            if (!String.IsNullOrEmpty(sequence.Text))
                            {
                                return false;
                            }
                            break;

                        case SequenceType.Group:
                            #region Group

                            if (!((Group)sequence).IsEmpty)
                            {
                                return false;
                            }

                            #endregion
                            break;

                        case SequenceType.DoubleByteCharacter:
                            break;
                    }
                }
                #endregion

                return true;
            }
        }

        /// <summary>
        /// One more than Group's Level. Root overrides this with 0, so the chain of Group
        /// properties ends there.
        /// </summary>
        internal virtual int Level
        {
            get
            {
                return Group.Level + 1;
            }
        }

        public List<Sequence> Sequences
        {
            get { return _sequences; }
        }

        public override SequenceType SequenceType
        {
            get { return SequenceType.Group; }
        }

        /// <summary>
        /// Joins every child's Text without the destination skipping or field/shape handling of
        /// GetBodyText, because it reads child groups' Text, not BodyText.
        /// </summary>
        internal override string Text
        {
            #region Get

            get
            {
                StringBuilder result = new StringBuilder();
                string sequenceText;

                foreach (Sequence sequence in Sequences)
                {
                    sequenceText = sequence.Text;

                    if (!String.IsNullOrEmpty(sequenceText))
                    {
                        result.Append(sequenceText);
                    }
                }

                return result.ToString();
            }

            #endregion

            set { }
        }

        /// <summary>
        /// Groups themselves never add to the Unicode skip length; only their text-bearing children
        /// do.
        /// </summary>
        internal override int UcTextLength
        {
            get { return 0; }
        }

        /// <summary>
        /// Root returns 1 when unset. A non-root group with its own value returns it clamped at 0,
        /// so -5 gives 0, but -1 means unset and makes the group inherit. Unset non-root groups ask
        /// Group's UcValue, recursing up to the root. Example: with root unset and a child set to
        /// 2, the child and its unset descendants give 2, while siblings give 1.
        /// </summary>
        internal int UcValue
        {
            #region Get

            get
            {
                if (GroupType == GroupType.Root)
                {
                    if (_ucValue == -1)
                        return 1;
                    else
                        return _ucValue;
                }
                else if (_ucValue != -1)
                {
                    return Math.Max(0, _ucValue);
                }
                else
                    return Group.UcValue;
            }

            #endregion

            #region Set

            set
            {
                _ucValue = value;
            }

            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// The ignoreDestination flag applies only to this group. Subgroups are read through
        /// BodyText, which passes false, so nested destinations are still skipped.
        /// FootnoteGroup.FootnoteText relies on this to read its own text although it is a
        /// destination.
        /// </summary>
        internal virtual string GetBodyText(bool ignoreDestination)
        {
            #region Destination

            if (IsDestination && !ignoreDestination)
            {
                return String.Empty;
            }
            #endregion

            #region Iterate Sequences

            StringBuilder result = new StringBuilder();
            string sequenceText;

            foreach (Sequence sequence in Sequences)
            {
                switch (sequence.SequenceType)
                {
                    case SequenceType.Group:
                        #region Group
                        sequenceText = ((Group)sequence).BodyText;

                        if (!String.IsNullOrEmpty(sequenceText))
                        {
                            result.Append(sequenceText);
                        }
                        #endregion

                        break;
                    // Double-byte characters fall through to the plain-text case and are appended
                    // as they are. StringBuilder.Append adds nothing for a null string.
                    case SequenceType.DoubleByteCharacter:
                        #region DoubleByteCharacter
                    case SequenceType.PlainText:
                        result.Append(sequence.Text);
                        #endregion

                        break;
                    case SequenceType.ControlWord:
                        #region ControlWord

                        // Control words add their mapped text; for example Tab adds "\t", Row adds
                        // CRLF and Unspecific adds nothing.
                        sequenceText = sequence.Text;

                        if (sequenceText.Length > 0)
                        {
                            result.Append(sequenceText);
                        }

                        #endregion

                        break;
                }
            }
            #endregion

            return result.ToString();
        }

        /// <summary>
        /// Checks direct children only and returns null when no control word is found.
        /// </summary>
        internal ControlWord GetFirstControlWord()
        {
            #region Iterate Sequences
            foreach (Sequence sequence in Sequences)
            {
                if (sequence.SequenceType == SequenceType.ControlWord)
                {
                    return (ControlWord)sequence;
                }
            }
            #endregion

            return null;
        }

        internal ControlWord GetControlWordByKeyword(string keyword, bool nested)
        {
            return GetControlWordByKeyword(this, keyword, nested);
        }

        /// <summary>
        /// Depth-first search in document order. Each child control word is compared first, and
        /// with nested set each child group is searched before the next sibling, so the first match
        /// in document order wins. String.Compare here is culture-sensitive and case-sensitive.
        /// Returns null when nothing matches.
        /// </summary>
        private ControlWord GetControlWordByKeyword(Group parentGroup, string keyword, bool nested)
        {
            ControlWord controlWord;

            #region Iterate sequences

            foreach (Sequence sequence in parentGroup.Sequences)
            {
                if (sequence.SequenceType == SequenceType.ControlWord)
                {
                    controlWord = (ControlWord)sequence;

                    if (String.Compare(controlWord.Keyword, keyword) == 0)
                    {
                        return controlWord;
                    }
                }

                if (nested && sequence.SequenceType == SequenceType.Group)
                {
                    controlWord = GetControlWordByKeyword((Group)sequence, keyword, true);

                    if (controlWord != null)
                    {
                        return controlWord;
                    }
                }
            }
            #endregion

            return null;
        }

        /// <summary>
        /// Pre-order flattening, with a group listed before its descendants. For children [A, G[B,
        /// C], D] and nested true, the result is A, G, B, C, D; with nested false it is A, G, D.
        /// </summary>
        internal List<Sequence> GetSequences(bool nested)
        {
            List<Sequence> result = new List<Sequence>();

            foreach (Sequence sequence in Sequences)
            {
                result.Add(sequence);

                if (nested && sequence.SequenceType == SequenceType.Group)
                {
                    result.AddRange(((Group)sequence).GetSequences(true));
                }
            }

            return result;
        }

        /// <summary>
        /// Filters by type but still descends through groups that are not themselves collected.
        /// Asking for PlainText therefore still finds text inside subgroups.
        /// </summary>
        internal List<Sequence> GetSequences(SequenceType sequenceType, bool nested)
        {
            List<Sequence> result = new List<Sequence>();

            foreach (Sequence sequence in Sequences)
            {
                if (sequence.SequenceType == sequenceType)
                    result.Add(sequence);

                if (nested && sequence.SequenceType == SequenceType.Group)
                {
                    result.AddRange(((Group)sequence).GetSequences(sequenceType, true));
                }
            }

            return result;
        }

        /// <summary>
        /// Appends each sequence with non-empty text to the story range's list in document order,
        /// without clearing it first. A destination group stops the walk unless it is the story
        /// range itself. This lets a FootnoteGroup collect its own text while being skipped during
        /// the root's refresh, so footnote text stays out of the body offsets.
        /// </summary>
        internal virtual void RefreshTextSequences(IRtfStoryRange rtfStoryRange)
        {
            if (IsDestination && this != rtfStoryRange)
            {
                return;
            }

            string text;

            foreach (Sequence sequence in Sequences)
            {
                switch (sequence.SequenceType)
                {
                    // Child groups dispatch to their own override: Deleted adds nothing, and Field
                    // and Shape add only their result group.
                    case SequenceType.Group:
                        #region Group
                        Group group = (Group)sequence;

                        group.RefreshTextSequences(rtfStoryRange);
                        #endregion

                        break;
                    case SequenceType.ControlWord:
                    case SequenceType.DoubleByteCharacter:
                    case SequenceType.PlainText:
                        #region Other

                        text = sequence.Text;

                        if (!String.IsNullOrEmpty(text))
                        {
                            rtfStoryRange.TextSequences.Add(sequence);
                        }

                        #endregion

                        break;

                }
            }
        }

        /// <summary>
        /// Prints the group type name, for example "Field".
        /// </summary>
        public override string ToString()
        {
            return GroupType.ToString();
        }

        #endregion
    }

    #endregion

    #region Deleted

    /// <summary>
    /// Group whose content is dropped from body text and text sequences. Its Text property still
    /// joins its children.
    /// </summary>
    [Serializable]
    class Deleted : Group
    {
        #region Constructors

        internal Deleted(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal override GroupType GroupType
        {
            get { return GroupType.Deleted; }
        }

        #endregion

        #region Methods

        internal override string GetBodyText(bool ignoreDestination)
        {
            return string.Empty;
        }

        internal override void RefreshTextSequences(IRtfStoryRange rtfStoryRange)
        {

        }
        #endregion

    }
    #endregion

    #region Field

    /// <summary>
    /// Field group whose visible text is only the result part when a fldrslt word exists anywhere
    /// inside it.
    /// </summary>
    [Serializable]
    class Field : Group
    {
        #region Constructors

        internal Field(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal override GroupType GroupType
        {
            get { return GroupType.Field; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Finding fldrslt at any depth switches to the group that holds that word, read with
        /// ignoreDestination false. Without it, the field falls back to normal gathering with the
        /// caller's flag.
        /// </summary>
        internal override string GetBodyText(bool ignoreDestination)
        {
            ControlWord controlWord = GetControlWordByKeyword("fldrslt", true);

            if (controlWord == null)
            {
                return base.GetBodyText(ignoreDestination);
            }

            return controlWord.Group.GetBodyText(false);
        }

        /// <summary>
        /// Makes the same choice as GetBodyText, so text-sequence offsets line up with body text.
        /// </summary>
        internal override void RefreshTextSequences(IRtfStoryRange rtfStoryRange)
        {
            ControlWord controlWord = GetControlWordByKeyword("fldrslt", true);

            if (controlWord == null)
            {
                base.RefreshTextSequences(rtfStoryRange);
            }
            else
            {
                controlWord.Group.RefreshTextSequences(rtfStoryRange);
            }
        }

        #endregion
    }
    #endregion

    #region Fonttbl

    /// <summary>
    /// Font table group. It collects F groups in a list and then indexes them by font number.
    /// </summary>
    [Serializable]
    class Fonttbl : Group
	{
        #region Fields

        /// <summary>
        /// Filled while the table is read. It is set to null by BuildDictionary, after which
        /// FGroupList returns null.
        /// </summary>
        private List<F> _fGroupList = new List<F>();
        /// <summary>
        /// Stays null until BuildDictionary runs, so DefaultFont lookups need that call first.
        /// </summary>
        private Dictionary<int, F> _fGroups;

        #endregion

        #region Constructors

        internal Fonttbl(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal List<F> FGroupList
        {
            get { return _fGroupList; }
        }

        internal Dictionary<int, F> FGroups
        {
            get { return _fGroups; }
        }

        internal override GroupType GroupType
        {
            get { return GroupType.Fonttbl; }
        }

        /// <summary>
        /// Always a destination, so font definitions never reach body text. The setter discards its
        /// value.
        /// </summary>
        internal override bool IsDestination
        {
            get { return true; }
            set { }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Indexes fonts by Number. When two entries share a number, the later one replaces the
        /// earlier. Because the list is set to null afterwards, this is meant to run once, after
        /// all fonts are added.
        /// </summary>
        internal void BuildDictionary()
        {
            _fGroups = new Dictionary<int, F>(_fGroupList.Count);

            foreach (F f in FGroupList)
            {
                _fGroups[f.Number] = f;
            }

            _fGroupList = null;
        }

        #endregion
    }
    #endregion

    #region FootnoteGroup

    /// <summary>
    /// Footnote group that is also a story range. It is a destination, so it is excluded from the
    /// root's text, but it keeps its own offset-to-sequence list.
    /// </summary>
    [Serializable]
    class FootnoteGroup : Group, IRtfStoryRange
    {
        #region Fields

        /// <summary>
        /// Wrapper returned as the story range for this group; it is assigned from outside.
        /// </summary>
        private Footnote _footnote;
        /// <summary>
        /// Starts true, so the first TextSequences access builds the list.
        /// </summary>
        private bool _needsRefresh = true;
        private List<Sequence> _textSequences;

        #endregion

        #region Constructors

        internal FootnoteGroup(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal Footnote Footnote
        {
            #region Get
            get { return _footnote; }
            #endregion
            #region Set
            set { _footnote = value; }
            #endregion
        }

        /// <summary>
        /// Passes true so this destination group's own text is read instead of returning empty.
        /// </summary>
        internal string FootnoteText
        {
            get { return GetBodyText(true); }
        }

        internal override GroupType GroupType
        {
            get { return GroupType.Footnote; }
        }

        internal override bool IsDestination
        {
            #region Get
            get { return true; }
            #endregion
            #region Set
            set { }
            #endregion
        }

        internal bool NeedsRefresh
        {
            #region Get
            get { return _needsRefresh; }
            #endregion
            #region Set
            set { _needsRefresh = value; }
            #endregion
        }

        /// <summary>
        /// Lazily rebuilds the list when it is missing or flagged. Set NeedsRefresh after changing
        /// the tree, or offsets will refer to the old list.
        /// </summary>
        internal List<Sequence> TextSequences
        {
            get
            {
                if (_textSequences == null || _needsRefresh)
                {
                    // The flag is cleared and the list created before the refresh. During the
                    // refresh, Group.RefreshTextSequences reads TextSequences through the
                    // interface, and without this order the getter would start another refresh.
                    _needsRefresh = false;
                    RefreshTextSequences();
                }
                return _textSequences;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Offset equals the summed text lengths of earlier entries. For texts "ab", "cde", "f",
        /// the sequence "f" gets 5. Returns -1 when the sequence is not in the list.
        /// </summary>
        internal int GetTextIndex(Sequence sequence)
        {
            int historicIndex = 0;
            foreach (Sequence checkSequence in TextSequences)
            {
                if (checkSequence == sequence)
                {
                    return historicIndex;
                }
                historicIndex += checkSequence.Text.Length;
            }
            return -1;
        }

        /// <summary>
        /// For texts "ab", "cde", "f" and index 2: with includeLastChar true "ab" is returned,
        /// because it ends exactly at 2; otherwise "cde" is returned, because 5 &gt; 2. Indexes
        /// past the end return the last entry. An empty list makes the final indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal Sequence GetSequenceAtTextIndex(int index, bool includeLastChar)
        {
            #region Get Sequence
            // Get the sequence at the index.
            int runningLength = 0;
            foreach (Sequence checkSequence in TextSequences)
            {
                runningLength += checkSequence.Text.Length;
                if (includeLastChar && runningLength == index)
                {
                    return checkSequence;
                }
                else if (runningLength > index)
                {
                    return checkSequence;
                }
            }
            #endregion

            // This should only happen if the index cannot be found.
            return TextSequences[TextSequences.Count - 1];
        }

        /// <summary>
        /// Starts from a fresh list and passes this group as the story range, so the destination
        /// check lets the walk into its own content.
        /// </summary>
        internal void RefreshTextSequences()
        {
            _textSequences = new List<Sequence>();
            RefreshTextSequences(this);
        }

        #endregion

        #region IRtfStoryRange

        bool IRtfStoryRange.NeedsRefresh
        {
            #region Get
            get { return NeedsRefresh; }
            #endregion
            #region Set
            set { NeedsRefresh = value; }
            #endregion
        }

        /// <summary>
        /// The story range exposed for a footnote is its Footnote wrapper, not the group itself.
        /// </summary>
        IStoryRange IRtfStoryRange.StoryRangeInternal
        {
            get { return Footnote; }
        }

        List<Sequence> IRtfStoryRange.TextSequences
        {
            get { return TextSequences; }
        }

        List<Sequence> IRtfStoryRange.GetSequences(bool nested)
        {
            return GetSequences(nested);
        }

        int IRtfStoryRange.GetTextIndex(Sequence sequence)
        {
            return GetTextIndex(sequence);
        }

        Sequence IRtfStoryRange.GetSequenceAtTextIndex(int index, bool includeLastChar)
        {
            return GetSequenceAtTextIndex(index, includeLastChar);
        }

        #endregion
    }
    #endregion

    #region Root

    /// <summary>
    /// Top of the group tree and story range for the main body. It also holds document-wide
    /// settings: code page, character set, font table and default font numbers.
    /// </summary>
    [Serializable]
    class Root : Group, IRtfStoryRange
    {
        #region Fields

        private RtfDocument _document;
        private FootnoteCollection _footnotes;
        private Fonttbl _fonttblGroup;
        private List<Sequence> _textSequences;
        private int _defaultBidiFontNumber;
        private int _defaultFontNumber;
        /// <summary>
        /// Defaults of code page 1252 and the ANSI character set stay in effect until assigned.
        /// </summary>
        private int _ansiCodePage = 1252;
        private CharacterSet _characterSet = CharacterSet.Ansi;
        bool _needsRefresh = true;

        #endregion

        #region Constructors

        /// <summary>
        /// The root has no parent, which is why Level and UcValue stop at Root instead of
        /// consulting Group.
        /// </summary>
        internal Root(RtfDocument document) : base(null)
        {
            _document = document;
        }

        #endregion

        #region Properties

        internal int AnsiCodePage
        {
            #region Get
            get { return _ansiCodePage; }
            #endregion
            #region Set
            set { _ansiCodePage = value; }
            #endregion
        }

        internal CharacterSet CharacterSet
        {
            #region Get
            get { return _characterSet; }
            #endregion
            #region Set
            set { _characterSet = value; }
            #endregion
        }

        /// <summary>
        /// Looks up DefaultFontNumber first and then DefaultBidiFontNumber. If neither number is in
        /// the font table, the second indexer throws KeyNotFoundException. FonttblGroup must be set
        /// and its dictionary built.
        /// </summary>
        internal F DefaultFont
        {
            get
            {
                // This is a sketchy method. 
                // I'm not sure that this follows rtf spec.

                if (FonttblGroup.FGroups.ContainsKey(DefaultFontNumber))
                {
                    return FonttblGroup.FGroups[DefaultFontNumber];
                }
                else
                {
                    // Fall back on the bidi font number.
                    return FonttblGroup.FGroups[DefaultBidiFontNumber];
                }
            }
        }

        internal int DefaultBidiFontNumber
        {
            #region Get
            get { return _defaultBidiFontNumber; }
            #endregion
            #region Set
            set { _defaultBidiFontNumber = value; }
            #endregion
        }

        internal int DefaultFontNumber
        {
            #region Get
            get { return _defaultFontNumber; }
            #endregion
            #region Set
            set { _defaultFontNumber = value; }
            #endregion
        }

        internal RtfDocument Document
        {
            get { return _document; }
        }

        /// <summary>
        /// Built once, on first access, from every FootnoteGroup at any depth in document order. It
        /// is never rebuilt, so groups added later do not appear.
        /// </summary>
        internal FootnoteCollection Footnotes
        {
            get
            {
                if (_footnotes == null)
                {
                    _footnotes = new FootnoteCollection();

                    var groups = GetSequences(SequenceType.Group, true);

                    foreach (var group in groups)
                    {
                        if (group is FootnoteGroup)
                        {
                            _footnotes.Items.Add(new Footnote((FootnoteGroup)group));
                        }
                    }
                }

                return _footnotes;
            }
        }

        /// <summary>
        /// The root's font is always the document default font.
        /// </summary>
        internal override F Font
        {
            #region Get

            get { return DefaultFont; }

            #endregion
        }

        internal Fonttbl FonttblGroup
        {
            #region Get

            get { return _fonttblGroup; }

            #endregion

            #region Set

            set { _fonttblGroup = value; }

            #endregion
        }

        internal override GroupType GroupType
        {
            get { return GroupType.Root; }
        }

        /// <summary>
        /// Fixed at 0, which ends the recursion in Group.Level.
        /// </summary>
        internal override int Level
        {
            get { return 0; }
        }

        internal bool NeedsRefresh
        {
            #region Get
            get { return _needsRefresh; }
            #endregion
            #region Set
            set { _needsRefresh = value; }
            #endregion
        }

        /// <summary>
        /// Lazy and flag-driven like FootnoteGroup.TextSequences. Destinations, including
        /// footnotes, are left out.
        /// </summary>
        internal List<Sequence> TextSequences
        {
            #region Get
            get
            {
                if (_textSequences == null || _needsRefresh)
                {
                    // Cleared before the refresh so the getter, read again inside
                    // Group.RefreshTextSequences, does not start a second refresh.
                    _needsRefresh = false;
                    RefreshTextSequences();
                }
                return _textSequences;
            }
            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks backwards in pre-order from the given sequence to the nearest one that has text in
        /// the body, and returns that sequence's end offset. For texts "ab", "cde" followed by a
        /// control word without text, the control word gives 5. Returns -1 when the sequence is not
        /// in the tree or no text-bearing sequence comes before it. Each step searches the text
        /// list linearly.
        /// </summary>
        internal int GetNearestBodyTextIndex(Sequence sequence)
        {
            var subSequences = GetSequences(true);

            var subSeqIndex = subSequences.IndexOf(sequence);

            for (int index = subSeqIndex; index >= 0; index--)
            {
                if (TextSequences.Contains(subSequences[index]))
                {
                    return GetTextIndex(subSequences[index]) + subSequences[index].Text.Length;
                }
            }

            return -1;
        }

        /// <summary>
        /// Same offset calculation as FootnoteGroup.GetTextIndex, over the body text sequences.
        /// </summary>
        internal int GetTextIndex(Sequence sequence)
        {
            int historicIndex = 0;
            foreach (Sequence checkSequence in TextSequences)
            {
                if (checkSequence == sequence)
                {
                    return historicIndex;
                }
                historicIndex += checkSequence.Text.Length;
            }
            return -1;
        }

        /// <summary>
        /// Same lookup as FootnoteGroup.GetSequenceAtTextIndex. An index past the end gives the
        /// last sequence, and an empty body throws.
        /// </summary>
        internal Sequence GetSequenceAtTextIndex(int index, bool includeLastChar)
        {
            #region Get Sequence
            // Get the sequence at the index.
            int runningLength = 0;
            foreach (Sequence checkSequence in TextSequences)
            {
                runningLength += checkSequence.Text.Length;
                if (includeLastChar && runningLength == index)
                {
                    return checkSequence;
                }
                else if (runningLength > index)
                {
                    return checkSequence;
                }
            }
            #endregion

            // This should only happen if the index cannot be found.
            return TextSequences[TextSequences.Count - 1];
        }

        /// <summary>
        /// Replaces the list and collects from the root, which is never a destination.
        /// </summary>
        internal void RefreshTextSequences()
        {
            _textSequences = new List<Sequence>();
            RefreshTextSequences(this);
        }

        #endregion

        #region IRtfStoryRange

        bool IRtfStoryRange.NeedsRefresh
        {
            #region Get
            get { return NeedsRefresh; }
            #endregion
            #region Set
            set { NeedsRefresh = value; }
            #endregion
        }

        /// <summary>
        /// The body's story range is the owning document.
        /// </summary>
        IStoryRange IRtfStoryRange.StoryRangeInternal
        {
            get { return Document; }
        }

        List<Sequence> IRtfStoryRange.TextSequences
        {
            get { return TextSequences; }
        }

        List<Sequence> IRtfStoryRange.GetSequences(bool nested)
        {
            return GetSequences(nested);
        }

        Sequence IRtfStoryRange.GetSequenceAtTextIndex(int index, bool includeLastChar)
        {
            return GetSequenceAtTextIndex(index, includeLastChar);
        }

        int IRtfStoryRange.GetTextIndex(Sequence sequence)
        {
            return GetTextIndex(sequence);
        }


        #endregion
    }
    #endregion

    #region Shape

    /// <summary>
    /// Shape group whose visible text comes only from the group holding its shptxt word, when there
    /// is one.
    /// </summary>
    [Serializable]
    class Shape : Group
    {
        #region Constructors

        internal Shape(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal override GroupType GroupType
        {
            get { return GroupType.Shape; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mirrors Field.GetBodyText, using shptxt instead of fldrslt.
        /// </summary>
        internal override string GetBodyText(bool ignoreDestination)
        {
            ControlWord controlWord = GetControlWordByKeyword("shptxt", true);

            if (controlWord == null)
            {
                return base.GetBodyText(ignoreDestination);
            }

            return controlWord.Group.GetBodyText(false);
        }

        /// <summary>
        /// Uses the same source as GetBodyText, so offsets and body text agree.
        /// </summary>
        internal override void RefreshTextSequences(IRtfStoryRange rtfStoryRange)
        {
            ControlWord controlWord = GetControlWordByKeyword("shptxt", true);

            if (controlWord == null)
            {
                base.RefreshTextSequences(rtfStoryRange);
            }
            else
            {
                controlWord.Group.RefreshTextSequences(rtfStoryRange);
            }
        }

        #endregion
    }
    #endregion

    #region Unspecific

    /// <summary>
    /// Group with no special handling; all behaviour comes from Group.
    /// </summary>
    [Serializable]
    class Unspecific : Group
	{
        #region Constructors

        internal Unspecific(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal override GroupType GroupType
        {
            get { return GroupType.Unspecific; }
        }

        #endregion
	}
    #endregion

    #region Upr

    /// <summary>
    /// Group that holds two alternative forms of the same content, AnsiGroup and UdGroup, both
    /// assigned from outside.
    /// </summary>
    [Serializable]
    class Upr : Group
	{
        #region Fields

        private Group _ansiGroup;
        private Ud _upGroup;

        #endregion

        #region Constructors

        internal Upr(Group parent) : base(parent) { }

        #endregion

        #region Properties

        internal Group AnsiGroup
        {
            #region Get

            get { return _ansiGroup; }

            #endregion

            #region Set

            set { _ansiGroup = value; }

            #endregion
        }

        internal override GroupType GroupType
        {
            get { return GroupType.Upr; }
        }

        /// <summary>
        /// Always reports false, so the content is walked like ordinary text. The setter still
        /// stores into the base field, but this getter never reads it.
        /// </summary>
        internal override bool IsDestination
        {
            get { return false; }
            set { base.IsDestination = value; }
        }

        internal Ud UdGroup
        {
            #region Get

            get { return _upGroup; }
            #endregion

            #region Set

            set { _upGroup = value; }

            #endregion
        }
        #endregion
	}
    #endregion
}
