/*
 * Represents the RTF bullet control word. It is not a destination and contributes a hyphen
 * followed by a tab as its text. Its keyword is fixed, so setting it throws, and assignments to
 * Text are ignored.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region Bullet
    [Serializable]
    internal class Bullet : ControlWord
    {
        #region Constructors

        internal Bullet(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties
        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Bullet; }
        }

        public override bool IsDestination
        {
            get { return false; }
        }

        internal override string Keyword
        {
            get { return "bullet"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        internal override string Text
        {
            get { return "-\t"; }
            set { }
        }

        #endregion
    }
    #endregion Bullet
}
