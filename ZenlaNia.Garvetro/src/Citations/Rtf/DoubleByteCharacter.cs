/*
 * Represents one character stored as two bytes in the RTF sequence tree. It is built from a
 * leading and a trailing sequence, each of which supplies one byte: either a control word's
 * parameter or the first byte of plain text under the document's default encoding. The two bytes
 * are decoded with the font's encoding into Text, which is cached until either sequence is
 * replaced.
 */
using System;
using System.Text;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    [Serializable]
    internal class DoubleByteCharacter : Sequence
    {
        /// <summary>
        /// Set by the constructor; the trailing sequence has no constructor argument and must be
        /// assigned through TrailingSequence before Text or TrailingByte is read.
        /// </summary>
        private Sequence _leadingSequence;
        private Sequence _trailingSequence;
        /// <summary>
        /// Cache for the decoded character; null means it must be decoded again on the next read.
        /// </summary>
        private string _text;
        internal DoubleByteCharacter(Groups.Group parent, Sequence leadingSequence) : base(parent)
        {
            _leadingSequence = leadingSequence;
        }

        /// <summary>
        /// Only ControlWord and PlainText sequences give a byte; any other kind throws
        /// InvalidOperationException.
        /// </summary>
        internal byte LeadingByte
        {
            get
            {
                switch (this.LeadingSequence.SequenceType)
                {
                    case SequenceType.ControlWord:
                        return (byte)((ControlWords.ControlWord)this.LeadingSequence).Parameter;
                    case SequenceType.PlainText:
                        // Only the first encoded byte is used. An empty text encodes to an empty
                        // array, so the indexing throws.
                        return RtfDocument.DefaultEncoding.GetBytes(this.LeadingSequence.Text)[0];
                    default:
                        throw new InvalidOperationException("Invalid LeadingSequence for double-byte character");
                }
            }
        }

        internal Sequence LeadingSequence
        {
            get { return _leadingSequence; }
            set
            {
                // Clearing the cache makes the next Text read decode the pair with the new leading
                // byte.
                _text = null;
                _leadingSequence = value;
            }
        }

        public override SequenceType SequenceType
        {
            get { return SequenceType.DoubleByteCharacter; }
        }

        internal override string Text
        {
            get
            {
                if (_text == null)
                {
                    // Decodes lazily on the first read. For example, a leading byte and a trailing
                    // byte from two hex control words are joined into one two-byte array and
                    // decoded into a single character.
                    _text = base.Font.Encoding.GetString(new[] { LeadingByte, TrailingByte });
                }

                return _text;
            }

            set
            {
                // Not supported
            }
        }

        internal byte TrailingByte
        {
            get
            {
                switch (this.TrailingSequence.SequenceType)
                {
                    case SequenceType.ControlWord:
                        return (byte)((ControlWords.ControlWord)this.TrailingSequence).Parameter;
                    case SequenceType.PlainText:
                        return RtfDocument.DefaultEncoding.GetBytes(this.TrailingSequence.Text)[0];
                    default:
                        throw new InvalidOperationException("Invalid LeadingSequence for double-byte character");
                }
            }
        }

        internal Sequence TrailingSequence
        {
            get { return _trailingSequence; }
            set
            {
                // Clears the cache for the same reason as the leading setter.
                _text = null;
                _trailingSequence = value;
            }
        }

        /// <summary>
        /// The two-byte pair counts as one unit toward UcTextLength.
        /// </summary>
        internal override int UcTextLength
        {
            get
            {
                return 1;
            }
        }
    }
}
