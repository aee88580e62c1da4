/*
 * Represents the RTF cell control word. It is not a destination and its text is a tab, so table
 * cells come out tab-separated in extracted text. Setting its fixed keyword throws, and
 * assignments to Text are ignored.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region Cell
    [Serializable]
    internal class Cell : ControlWord
    {
        #region Constructors

        internal Cell(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Cell; }
        }

        public override bool IsDestination
        {
            get { return false; }
        }

        internal override string Keyword
        {
            get { return "cell"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        internal override string Text
        {
            get { return "\t"; }
            set { }
        }

        #endregion
    }
    #endregion Cell
}
