/*
 * Represents the RTF line control word. It is not a destination and yields Environment.NewLine as
 * its text, so a manual line break becomes a newline in extracted text. Setting its keyword
 * throws, and assignments to Text are ignored.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region Line
    [Serializable]
    internal class Line : ControlWord
    {
        #region Constructors

        internal Line(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Line; }
        }

        internal override string Keyword
        {
            get { return "line"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        public override bool IsDestination
        {
            get { return false; }
        }

        internal override string Text
        {
            get { return Environment.NewLine; }
            set { }
        }

        #endregion
    }
    #endregion Line
}
