/*
 * Holds a run of ordinary text as a mutable string under a parent group. The writer emits it as
 * is, and UcTextLength equals its length, so "Hello" counts 5.
 */
using System;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    [Serializable]
    internal class PlainText : Sequence
    {
        private string _text;
        internal PlainText(Groups.Group parent, string text) : base(parent)
        {
            _text = text;
        }

        public override SequenceType SequenceType
        {
            get { return SequenceType.PlainText; }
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

        /// <summary>
        /// Reading this throws if the text was set to null.
        /// </summary>
        internal override int UcTextLength
        {
            get
            {
                return this.Text.Length;
            }
        }
    } // PlainText
}
