/*
 * Base for RTF control words inside a group's sequence list. A control word stores an optional
 * keyword, a 32-bit parameter with a flag for its presence, and a separate 64-bit parameter.
 * Subclasses supply the type and whether it is a destination, and most fix their keyword and text.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region ControlWord
    [Serializable]
    internal abstract class ControlWord : Sequence
    {
        #region Constructors

        internal ControlWord(Groups.Group parent) : base(parent) { }

        internal ControlWord(Groups.Group parent, string keyword)
            : this(parent)
        {
            _keyword = keyword;
        }

        /// <summary>
        /// Only this constructor sets HasParameter; the other two leave it false.
        /// </summary>
        internal ControlWord(Groups.Group parent, Int32 parameter)
            : this(parent)
        {
            _hasParameter = true;
            _parameter = parameter;
        }

        #endregion
        #region Properties

        internal abstract ControlWordType ControlWordType
        {
            get;
        }

        public bool HasParameter
        {
            get { return _hasParameter; }
            internal set { _hasParameter = true; }
        }
        bool _hasParameter;

        internal virtual string Keyword
        {
            get { return _keyword; }
            set { _keyword = value; }
        }
        string _keyword;

        public abstract bool IsDestination
        {
            get;
        }

        public Int64 LongParameter
        {
            get { return _longParameter; }
            set { _longParameter = value; }
        }
        Int64 _longParameter;

        internal virtual Int32 Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }
        Int32 _parameter;

        public override SequenceType SequenceType
        {
            get { return SequenceType.ControlWord; }
        }

        /// <summary>
        /// Control words count as zero for UcTextLength unless a subclass overrides it, as Hex does
        /// with 1.
        /// </summary>
        internal override Int32 UcTextLength
        {
            get { return 0; }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// This reads the _keyword field rather than the Keyword property, so a subclass that only
        /// overrides Keyword prints "No keyword" or "Destination".
        /// </summary>
        public override String ToString()
        {
            return string.IsNullOrEmpty(_keyword) ? (IsDestination ? "Destination" : "No keyword") : _keyword;
        }
        #endregion
    }
    #endregion ControlWord
}
