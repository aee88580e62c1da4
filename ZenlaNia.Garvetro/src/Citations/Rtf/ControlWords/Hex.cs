/*
 * Represents an RTF hexadecimal character escape whose Parameter is the byte value. Text decodes
 * that byte with the encoding of the font in force, which it finds through Sequence.Font, and
 * caches the result until Parameter is set again. It counts as one character for UcTextLength.
 */
using System;
using System.Text;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region Hex
    [Serializable]
    internal class Hex : ControlWord
    {
        #region Fields

        string _text;

        #endregion
        #region Constructors

        internal Hex(Groups.Group parent, Int32 parameter)
            : base(parent, parameter)
        {
        }

        #endregion
        #region Properties
        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Hex; }
        }

        internal override string Keyword
        {
            get { return "'"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }
        public override bool IsDestination
        {
            get { return false; }
        }

        internal override Int32 Parameter
        {
            get { return base.Parameter; }
            set
            {
                // Clearing the cache makes the next read of Text decode the new value.
                _text = null;
                base.Parameter = value;
            }
        }

        internal override String Text
        {
            get
            {
                if (_text == null)
                {
                    // Only the low 8 bits of Parameter are used; in an unchecked context 0x1E9
                    // becomes 0xE9.
                    _text = Font.Encoding.GetString(new byte[] { (Byte)Parameter });
                }
                return _text;
            }
            set { }
        }

        internal override Int32 UcTextLength
        {
            get { return 1; }
        }
        #endregion
    }
    #endregion Hex
}
