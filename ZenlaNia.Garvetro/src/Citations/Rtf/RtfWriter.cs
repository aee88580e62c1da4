/*
 * Serializes an RTF sequence tree back to bytes, walking it recursively from the root and writing
 * control words, groups and text in code page 1252. The raw payloads of bin, pict and destination
 * control words are not held in the tree. Instead they are copied from the source RTF by seeking a
 * reader to each control word's recorded Position and reading its Length. The reader and writer
 * are fields set by WriteFile or WriteRtfString for one call, so WriteSequence works only inside
 * those calls. When no source is given, the payloads are left out.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
    internal class RtfWriter
    {
        /// <summary>
        /// Source of the raw payload bytes; WriteSequence checks it for null before each copy.
        /// </summary>
        private BinaryReader _binaryReader;
        /// <summary>
        /// Output target that every write helper uses; it is valid only inside a WriteFile or
        /// WriteRtfString call.
        /// </summary>
        private BinaryWriter _binaryWriter;

        /// <summary>
        /// Encoding that WriteString and WriteChar use for all markup and text; it matches the
        /// encoding given to the BinaryWriter.
        /// </summary>
        private Encoding _encoding = System.Text.Encoding.GetEncoding(1252);

        internal RtfWriter() {}

        internal void WriteFile(Root root, string sourceFileName, string targetFileName)
        {
            // Opens the source file for payload reads and creates or overwrites the target. All
            // four streams are closed when writing ends, also on an exception.
            using (FileStream inputStream = new FileStream(sourceFileName, FileMode.Open))
            using (_binaryReader = new BinaryReader(inputStream, RtfDocument.DefaultEncoding))
            using (FileStream outputStream = new FileStream(targetFileName, FileMode.Create))
            using (_binaryWriter = new BinaryWriter(outputStream, System.Text.Encoding.GetEncoding(1252)))
            {
                WriteToStream(root);
            }
        }

        internal string WriteRtfString(Root root, string sourceRtf)
        {
            // With no source RTF there is nothing to copy payloads from, so the tree is written
            // without a reader.
            if (String.IsNullOrEmpty(sourceRtf))
            {
                using (MemoryStream outputStream = new MemoryStream())
                using (_binaryWriter = new BinaryWriter(outputStream, System.Text.Encoding.GetEncoding(1252)))
                {
                    WriteToStream(root);
                    // The code page 1252 output bytes are turned back into a string with the
                    // system default encoding.
                    return System.Text.Encoding.Default.GetString(outputStream.ToArray());
                }
            }
            else
            {
                // The source string is encoded with the system default encoding. The recorded
                // payload positions are then used as byte offsets into this stream.
                using (MemoryStream inputStream = new MemoryStream(System.Text.Encoding.Default.GetBytes(sourceRtf)))
                using (_binaryReader = new BinaryReader(inputStream, RtfDocument.DefaultEncoding))
                using (MemoryStream outputStream = new MemoryStream())
                using (_binaryWriter = new BinaryWriter(outputStream, System.Text.Encoding.GetEncoding(1252)))
                {
                    WriteToStream(root);
                    return System.Text.Encoding.Default.GetString(outputStream.ToArray());
                }
            }

        }

        private void WriteToStream(Root root)
        {
            this.WriteSequence(root);
            // Flush moves the buffered bytes into the stream before the caller reads ToArray or
            // closes the files.
            _binaryWriter.Flush();
        }

        private void WriteString(string s)
        {
            _binaryWriter.Write(_encoding.GetBytes(s));
        }

        private void WriteChar(char c)
        {
            _binaryWriter.Write(_encoding.GetBytes(new[] { c }));
        }

        /// <summary>
        /// Dispatches on SequenceType and recurses into child sequences. Kinds not listed in the
        /// switch are written as nothing.
        /// </summary>
        private void WriteSequence(Sequence sequence)
        {
            switch (sequence.SequenceType)
            {
                case SequenceType.DoubleByteCharacter:
                    var doubleByteCharacter = (DoubleByteCharacter)sequence;
                    // Writes back the two source sequences rather than the decoded character, so
                    // the original byte escapes are kept.
                    WriteSequence(doubleByteCharacter.LeadingSequence);
                    WriteSequence(doubleByteCharacter.TrailingSequence);
                    break;

                case SequenceType.ControlWord:
                    var cw = (ControlWord) sequence;
                    
                    // A backslash followed by the keyword. For example, keyword "par" with
                    // parameter 1 becomes \par1.
                    WriteChar('\\');
                    WriteString(cw.Keyword);

                    if (cw.HasParameter)
                    {
                        switch (cw.ControlWordType)
                        {
                            case ControlWordType.Hex:
                                // Writes at least two lowercase hex digits, so a parameter of 233
                                // becomes "e9".
                                WriteString(String.Format("{0:x2}", cw.Parameter));
                                break;

                            case ControlWordType.Bin:
                                
                                // The byte count comes first, then any segmentation characters,
                                // then the raw bytes copied from the source at the recorded
                                // position.
                                WriteString(cw.Parameter.ToString());
                                var cwBinary = (Bin)cw;
                                foreach (var segmentation in cwBinary.Segmentations)
                                {
                                    WriteSequence(segmentation);
                                }
                                // Without a source reader, the bin payload is left out and only
                                // the keyword and count remain.
                                if (_binaryReader != null)
                                {
                                    _binaryReader.BaseStream.Position = cwBinary.Position;
                                    _binaryWriter.Write(_binaryReader.ReadBytes(cwBinary.Length));
                                }
                                break;

                            case ControlWordType.Destination:
                                // A nonzero LongParameter takes priority. Otherwise Parameter is
                                // written, so a parameter of 0 still appears as "0".
                                if (cw.LongParameter != 0)
                                {
                                    WriteString(cw.LongParameter.ToString());
                                }
                                else
                                {
                                    WriteString(cw.Parameter.ToString());
                                }

                                var destinationControlWord = (Destination)cw;
                                if (_binaryReader != null)
                                {
                                    _binaryReader.BaseStream.Position = destinationControlWord.Position;

                                    // Copies Length chars in chunks of 8192. For Length 20000, the
                                    // loop bound is 11808, so it runs for j = 0 and j = 8192, and
                                    // the remaining 3616 chars are read separately. The chars are
                                    // decoded by the reader's encoding and re-encoded in code page
                                    // 1252 by the writer.
                                    char[] data = new char[8192];
                                    int j = 0;
                                    for (; j < destinationControlWord.Length - 8192; j += 8192)
                                    {
                                        _binaryReader.Read(data, 0, 8192);
                                        _binaryWriter.Write(data);
                                    }

                                    // Also covers a Length of 8192 or less, where the loop body
                                    // never runs and the whole payload is read here.
                                    if (j < destinationControlWord.Length)
                                    {
                                        data = new char[destinationControlWord.Length - j];
                                        _binaryReader.Read(data, 0, (destinationControlWord.Length - j));
                                        _binaryWriter.Write(data);
                                    }
                                }
                                break;

                            case ControlWordType.U:
                                // The numeric code point is followed by the segmentation
                                // characters and then by the ANSI equivalents, the fallback text
                                // written after the Unicode control word.
                                WriteString(cw.Parameter.ToString());

                                var unicodeControlWord = (U)cw;
                                foreach (var segmentation in unicodeControlWord.Segmentations)
                                {
                                    WriteSequence(segmentation);
                                }
                                    
                                foreach (var ansiEquivalent in unicodeControlWord.AnsiEquivalents)
                                {
                                    WriteSequence(ansiEquivalent);
                                }
                                break;

                            default:
                                // Other parameterized control words follow the same
                                // LongParameter-over-Parameter rule as destinations.
                                if (cw.LongParameter != 0)
                                {
                                    WriteString(cw.LongParameter.ToString());
                                }
                                else
                                {
                                    WriteString(cw.Parameter.ToString());
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (cw.ControlWordType)
                        {
                            // A parameterless pict copies its picture data from the source using
                            // the same chunking as parameterized destinations.
                            case ControlWordType.Pict:
                                var pictControlWord = (Pict)cw;
                                if (_binaryReader != null)
                                {
                                    _binaryReader.BaseStream.Position = pictControlWord.Position;

                                    char[] data = new char[8192];
                                    int j = 0;
                                    for (; j < pictControlWord.Length - 8192; j += 8192)
                                    {
                                        _binaryReader.Read(data, 0, 8192);
                                        _binaryWriter.Write(data);
                                    }
                                    
                                    if (j < pictControlWord.Length)
                                    {
                                        data = new char[pictControlWord.Length - j];
                                        _binaryReader.Read(data, 0, (pictControlWord.Length - j));
                                        _binaryWriter.Write(data);
                                    }
                                }
                                break;

                            // A parameterless destination copies its Length chars with one
                            // ReadChars call. Control words of other types without a parameter are
                            // written as keyword only.
                            case ControlWordType.Destination:
                                var destinationControlWord = (Destination)cw;
                                if (_binaryReader != null)
                                {
                                    _binaryReader.BaseStream.Position = destinationControlWord.Position;

                                    _binaryWriter.Write(_binaryReader.ReadChars(destinationControlWord.Length));
                                }
                                break;
                        }
                    }

                    break;

                case SequenceType.Group:
                    var group = (Group) sequence;
                    // An empty group is dropped entirely, braces included.
                    if (!group.IsEmpty)
                    {
                        this.WriteChar('{');
                        foreach (Sequence seq in group.Sequences)
                        {
                            this.WriteSequence(seq);

                            // For an Upr group, only the first child is written, then its ANSI
                            // group and its Unicode group. The break skips any further children.
                            if (group.GroupType == GroupType.Upr)
                            {
                                this.WriteSequence(((Upr)group).AnsiGroup);
                                this.WriteSequence(((Upr)group).UdGroup);
                                break;
                            }
                        }
                        this.WriteChar('}');
                    }
                    break;

                case SequenceType.HiddenText:
                    var ht = (HiddenText) sequence;
                    
                    WriteString(ht.Text);
                    break;

                case SequenceType.Segmentation:
                    var s = (Segmentation) sequence;
                    // The stored character is written as is, even though its Text is empty.
                    WriteChar(s.Character);
                    break;

                case SequenceType.PlainText:
                    var pt = (PlainText) sequence;
                    WriteString(pt.Text);
                    break;
            } // switch
        }
    }
}
