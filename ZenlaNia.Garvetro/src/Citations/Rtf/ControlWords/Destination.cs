/*
 * Represents the RTF destination marker "*", the control word flagged as a destination. It adds no
 * text and holds Data, Length and Position values that other code assigns. Its keyword is fixed
 * and setting it throws, while assignments to Text are ignored.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    [Serializable]
    internal class Destination : ControlWord
    {
        #region Constructors

        internal Destination(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties
        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Destination; }
        }

        internal string Data
        {
            get { return _data; }
            set { _data = value; }
        }
        String _data;

        internal Int32 Length
        {
            get { return _length; }
            set { _length = value; }
        }
        Int32 _length;

        internal Int32 Position
        {
            get { return _position; }
            set { _position = value; }
        }
        Int32 _position;

        public override bool IsDestination
        {
            get { return true; }
        }

        internal override string Keyword
        {
            get { return "*"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        internal override string Text
        {
            get { return string.Empty; }
            set { }
        }

        #endregion
    }
}
