/*
 * Represents the RTF pict control word, a destination that yields no text. Unlike the
 * fixed-keyword control words it takes its keyword from the constructor, and it holds Length and
 * Position values that other code assigns.
 */
using System;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    [Serializable]
    internal class Pict : ControlWord
    {

        #region Constructors

        internal Pict(Groups.Group parent, string keyword) : base(parent, keyword)
        {
        }

        #endregion
        #region Properties
        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Pict; }
        }

        public override bool IsDestination
        {
            get { return true; }
        }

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

        internal override string Text
        {
            get { return string.Empty; }
            set { }
        }

        #endregion
    }
}
