/*
 * Base for every item of the RTF tree. Each sequence belongs to a group, finds its index in that
 * group's list, and reaches the root through its group. Its font depends on its position among its
 * siblings, because Font is resolved from the sequences before it. Subclasses supply the type, the
 * text and UcTextLength.
 */
using System;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
    #region Sequence
    [Serializable]
    internal abstract class Sequence
    {
        #region Constructors

        protected Sequence(Group group)
        {
            _group = group;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Scans back from this sequence for the nearest CharacterFormat. An F control word gives
        /// its FGroup, Plain gives the root's default font, and any other character format stops
        /// the scan and gives the group font. For example, in the order F, another format, this
        /// sequence, the other format is found first, so the group font is returned rather than the
        /// F font. With no preceding character format, the group font is used.
        /// </summary>
        internal virtual Groups.F Font
        {
            get
            {
                Int32 index = Index;

                for (Int32 i = index - 1; i >= 0; i--)
                {
                    if (Group.Sequences[i] is CharacterFormat)
                    {
                        ControlWord controlWord = (ControlWord)Group.Sequences[i];

                        switch (controlWord.ControlWordType)
                        {
                            case ControlWordType.F:
                                return ((ControlWords.F)controlWord).FGroup;
                            case ControlWordType.Plain:
                                return Root.DefaultFont;
                            default:
                                return Group.Font;
                        }
                    }
                }

                return Group.Font;
            }
        }
        /// <summary>
        /// Gets the parent.
        /// </summary>
        internal Group Group
        {
            get { return _group; }
            set { _group = value; }
        }
        Group _group;
        /// <summary>
        /// Gets the index of this Sequence object.
        /// If <see cref="Group"/> is null, !!!this method returns -1.
        /// </summary>
        public Int32 Index
        {
            get
            {
                // IndexOf is a linear search, so Font takes time proportional to the group's
                // length; a sequence missing from the list also yields -1.
                return Group == null ? -1 : Group.Sequences.IndexOf(this);
            }
        }
        /// <summary>
        /// Gets the root object.
        /// </summary>
        public Root Root
        {
            // Climbs through the enclosing groups until a Root is reached.
            get { return (this is Root) ? (Root)this : Group.Root; }
        }
        /// <summary>
        /// Gets the type of the <see cref="Sequence"/>
        /// </summary>
        public abstract SequenceType SequenceType
        {
            get;
        }
        internal abstract String Text
        {
            get;
            set;
        }

        internal abstract Int32 UcTextLength
        {
            get;
        }

        #endregion
        #region Public Methods

        public override string ToString()
        {
            // Returns the extracted text, so an empty string for control words that contribute
            // none.
            return Text;
        }

        #endregion
    }
    #endregion Sequence
}
