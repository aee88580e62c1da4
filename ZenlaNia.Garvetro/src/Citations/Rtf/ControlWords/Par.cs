/*
 * Represents the RTF par control word. It is not a destination and yields Environment.NewLine, the
 * same text as Line, so paragraph ends and line breaks look alike in extracted text. Its keyword
 * is fixed, and assignments to Text are ignored.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region Par
    [Serializable]
    internal class Par : ControlWord
    {
        #region Constructors

        internal Par(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties
        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Par; }
        }

        internal override string Keyword
        {
            get { return "par"; }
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
    #endregion Par
}
