/*
 * Base for formatting control words, which produce no text and are never destinations;
 * Sequence.Font scans back for instances of this type to find the font in force.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region CharacterFormat
    [Serializable]
    internal abstract class CharacterFormat : ControlWord
    {
        #region Constructors

        internal CharacterFormat(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties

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
    #endregion CharacterFormat
}
