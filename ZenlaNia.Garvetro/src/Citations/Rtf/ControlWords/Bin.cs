/*
 * Represents an RTF \bin control word as a destination with a fixed keyword and no text. Length
 * and Position are plain stored integers. The Segmentations list is created with each instance and
 * has no setter, so callers fill that one list in place.
 */
using System;
using System.Collections.Generic;
//using ZenlaNia.Garvetro.Citations.Rtf.Segmentations; (no such namespace: Segmentation is in .Rtf)

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    #region Bin
    /// <summary>
    /// A binary-data destination. Length and Position locate the raw bytes, which add no text.
    /// </summary>
    [Serializable]
    internal class Bin : ControlWord
    {
        #region Constructors

        internal Bin(Groups.Group parent)
            : base(parent)
        {
        }

        #endregion
        #region Properties
        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.Bin; }
        }

        public override bool IsDestination
        {
            get { return true; }
        }

        internal override string Keyword
        {
            get { return "bin"; }
            // The keyword is fixed at "bin", and any assignment throws instead of changing it.
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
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

        internal List<Segmentation> Segmentations
        {
            get { return _segmentations; }
        }
        List<Segmentation> _segmentations = new List<Segmentation>();

        internal override string Text
        {
            // Text always reads as empty and assignments are discarded, so the binary data never
            // adds characters.
            get { return string.Empty; }
            set { }
        }

        #endregion
    }
    #endregion Bin
}
