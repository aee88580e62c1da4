/*
 * A sequence holding a single character that the writer emits as is. It adds no text: Text is
 * always empty, assignments to it are dropped, and UcTextLength is zero.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    [Serializable]
    internal class Segmentation : Sequence
    {
        /// <summary>
        /// Fixed at construction; there is no setter.
        /// </summary>
        private char _character;
        internal Segmentation(Groups.Group group, char character) : base(group)
        {
            _character = character;
        }

        public char Character
        {
            get { return _character; }
        }

        public override SequenceType SequenceType
        {
            get { return SequenceType.Segmentation; }
        }

        internal override string Text
        {
            get { return String.Empty; }
            set {}
        }

        internal override int UcTextLength
        {
            get { return 0; }
        }
    }
}
