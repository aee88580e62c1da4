/*
 * Represents the RTF hidden-text control word v, which is not a destination and adds no text
 * itself. Its keyword is fixed and setting it throws, while assignments to Text are ignored.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region Hidden
    [Serializable]
    internal class Hidden : ControlWord
    {
        #region Constructors

        internal Hidden(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Hidden; }
        }

        internal override string Keyword
        {
            get { return "v"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        public override bool IsDestination
        {
            get { return false; }
        }

        internal override string Text
        {
            get { return string.Empty; }
            set { }
        }

        #endregion
    }
    #endregion Hidden
}
