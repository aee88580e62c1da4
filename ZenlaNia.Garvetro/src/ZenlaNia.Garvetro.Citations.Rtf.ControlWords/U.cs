using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.Citations.Rtf.ControlWords
{
    /// <summary>
    /// \uN is one Unicode character (N is signed 16 bit, so -4064 is U+F020). The delimiter after it
    /// and the ANSI characters that stand in for it for older readers (as many as \uc says) belong
    /// to the word, so they add no text.
    /// </summary>
    [Serializable]
    internal class U : ControlWord
    {
        List<Segmentation> _segmentations = new List<Segmentation>();
        List<Sequence> _ansiEquivalents = new List<Sequence>();

        internal U(Groups.Group parent) : base(parent) { }

        internal override ControlWordType ControlWordType
        {
            get { return ControlWordType.U; }
        }

        internal override string Keyword
        {
            get { return "u"; }
            set { throw new InvalidOperationException("Cannot set the Keyword of this ControlWordType."); }
        }

        public override bool IsDestination
        {
            get { return false; }
        }

        internal List<Segmentation> Segmentations
        {
            get { return _segmentations; }
        }

        internal List<Sequence> AnsiEquivalents
        {
            get { return _ansiEquivalents; }
        }

        internal override string Text
        {
            get { return ((char)(Parameter < 0 ? Parameter + 65536 : Parameter)).ToString(); }
            set { }
        }

        internal override int UcTextLength
        {
            get { return 1; }
        }
    }
}
