/*
 * Holds a run of hidden text as a mutable string under a parent group. Its UcTextLength is the
 * string's character count, so it throws if the text is null. The writer emits the text unchanged.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    [Serializable]
    internal class HiddenText : Sequence
    {
        private string _text;
        internal HiddenText(Groups.Group parent, string text) : base(parent)
        {
            _text = text;
        }

        public override SequenceType SequenceType
        {
            get { return SequenceType.HiddenText; }
        }

        internal override string Text
        {
            get
            {
                return _text;
            }

            set
            {
                _text = value;
            }
        }

        internal override int UcTextLength
        {
            get
            {
                // For example, a text of "abc" gives 3.
                return this.Text.Length;
            }
        }

    } // HiddenText
}
