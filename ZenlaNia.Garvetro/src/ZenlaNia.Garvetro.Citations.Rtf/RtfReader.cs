using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;
using ZenlaNia.Garvetro.Citations.Rtf.Groups;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
    using Group = ZenlaNia.Garvetro.Citations.Rtf.Groups.Group; // the RTF group, not the entity ZenlaNia.Garvetro.Group
    /// <summary>
    /// Reads RTF bytes into the sequence tree that RtfWriter writes back. Pictures, \bin data and
    /// \* destinations that the model does not need are not parsed: the words keep the position
    /// and length of their data in the source, and the writer copies it from there.
    /// </summary>
    internal class RtfReader
    {
        RtfDocument _document;
        Root _root;
        byte[] _data;
        int _position;
        BackgroundWorker _backgroundWorker;
        int _lastReportedPosition;
        Encoding _encoding = RtfDocument.DefaultEncoding;

        internal RtfReader(RtfDocument document)
        {
            _document = document;
        }

        internal Root Root
        {
            get { return _root; }
        }

        internal void ReadFile(string fileName, BackgroundWorker backgroundWorker)
        {
            Read(File.ReadAllBytes(fileName), backgroundWorker);
        }

        /// <summary>
        /// The string is turned into bytes as the writer does it, so the recorded positions match.
        /// </summary>
        internal void ReadRtfString(string rtf, BackgroundWorker backgroundWorker)
        {
            Read(Encoding.Default.GetBytes(rtf), backgroundWorker);
        }

        void Read(byte[] data, BackgroundWorker backgroundWorker)
        {
            _data = data;
            _position = 0;
            _backgroundWorker = backgroundWorker;

            SkipWhitespace();
            // Whitespace is allowed before "{\rtf". Anything else is rejected, with the position
            // where the check failed.
            if (!StartsWith("{\\rtf"))
            {
                throw new RtfReaderException("The document is not in RTF format.", _position, null);
            }
            // Only the brace is consumed. \rtf is then read as the root's first control word, and
            // reading ends at the matching closing brace; bytes after it are never read.
            _position++;
            _root = new Root(_document);

            try
            {
                ReadGroup(_root);
            }
            catch (RtfReaderException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Any other exception is wrapped, so the caller always gets an RtfReaderException
                // carrying the position reached.
                throw new RtfReaderException(exception.Message, _position, exception);
            }

            if (_root.FonttblGroup == null)
            {
                // A document without a font table still needs a default font for its hex characters.
                var fonttbl = new Fonttbl(_root);
                var f = new Groups.F(fonttbl);
                f.Sequences.Add(new ControlWords.F(f) { HasParameter = true, Parameter = _root.DefaultFontNumber });
                fonttbl.FGroupList.Add(f);
                fonttbl.BuildDictionary();
                _root.FonttblGroup = fonttbl;
            }
        }

        /// <summary>
        /// Reads the contents of a group up to and including its closing brace.
        /// </summary>
        void ReadGroup(Group group)
        {
            // If the data ends before the closing brace, the group simply ends there, with no
            // error.
            while (_position < _data.Length)
            {
                if (_backgroundWorker != null)
                {
                    // On cancellation the tree is left partly read, and nothing marks it as
                    // incomplete.
                    if (_backgroundWorker.CancellationPending) return;
                    // Progress is reported at most once per 64 KiB. The product is computed in
                    // long because position times 100 overflows int past about 21 MB. Example:
                    // 3,000,000 of 12,000,000 bytes reports 25.
                    if (_backgroundWorker.WorkerReportsProgress && _position - _lastReportedPosition > 65536)
                    {
                        _lastReportedPosition = _position;
                        _backgroundWorker.ReportProgress((int)(_position * 100L / _data.Length));
                    }
                }

                byte b = _data[_position];
                switch (b)
                {
                    case (byte)'{':
                        _position++;
                        ReadChildGroup(group);
                        break;
                    case (byte)'}':
                        _position++;
                        return;
                    case (byte)'\\':
                        ReadControl(group);
                        break;
                    case (byte)'\r':
                    case (byte)'\n':
                    // Line breaks and zero bytes between tokens carry no content and are dropped.
                    case 0:
                        _position++;
                        break;
                    default:
                        ReadPlainText(group);
                        break;
                }
            }
        }

        void ReadChildGroup(Group parent)
        {
            // The group's type is chosen before its contents are read, from a look at its first
            // keyword.
            Group group = CreateGroup(parent, PeekKeyword());
            parent.Sequences.Add(group);
            ReadGroup(group);

            switch (group.GroupType)
            {
                case GroupType.Fonttbl:
                    var fonttbl = (Fonttbl)group;
                    // Only the first font table counts. Its dictionary is built only here, after
                    // its F groups have been read and added.
                    if (_root.FonttblGroup == null)
                    {
                        _root.FonttblGroup = fonttbl;
                        fonttbl.BuildDictionary();
                    }
                    break;
                case GroupType.F:
                    if (parent.GroupType == GroupType.Fonttbl && ((Fonttbl)parent).FGroupList != null)
                    {
                        ((Fonttbl)parent).FGroupList.Add((Groups.F)group);
                    }
                    break;
                case GroupType.Ud:
                    if (parent.GroupType == GroupType.Upr) ((Upr)parent).UdGroup = (Ud)group;
                    break;
                default:
                    if (parent.GroupType == GroupType.Upr && ((Upr)parent).AnsiGroup == null) ((Upr)parent).AnsiGroup = group;
                    break;
            }
        }

        Group CreateGroup(Group parent, string keyword)
        {
            // Every group inside the font table is a font, whatever its first keyword.
            if (parent.GroupType == GroupType.Fonttbl) return new Groups.F(parent);

            switch (keyword)
            {
                case "fonttbl": return new Fonttbl(parent);
                case "footnote": return new FootnoteGroup(parent);
                case "field": return new Field(parent);
                case "shp": return new Shape(parent);
                case "upr": return new Upr(parent);
                case "ud": return new Ud(parent);
                case "deleted": return new Deleted(parent);
                default: return new Groups.Unspecific(parent);
            }
        }

        /// <summary>
        /// The keyword of the first control word of the group that starts here, looking past \*.
        /// </summary>
        string PeekKeyword()
        {
            int position = _position;
            while (position < _data.Length && (_data[position] == '\r' || _data[position] == '\n' || _data[position] == ' ')) position++;
            if (position + 1 < _data.Length && _data[position] == '\\' && _data[position + 1] == '*')
            {
                position += 2;
                while (position < _data.Length && (_data[position] == '\r' || _data[position] == '\n' || _data[position] == ' ')) position++;
            }
            // Returns null when the group does not start with a control word. CreateGroup then
            // makes an Unspecific group.
            if (position >= _data.Length || _data[position] != '\\') return null;
            position++;
            int start = position;
            while (position < _data.Length && IsLetter(_data[position])) position++;
            return Encoding.ASCII.GetString(_data, start, position - start);
        }

        void ReadControl(Group group)
        {
            _position++; // backslash
            if (_position >= _data.Length) return;
            byte b = _data[_position];

            if (b == '\'')
            {
                _position++;
                ReadHex(group);
                return;
            }
            if (b == '*')
            {
                _position++;
                AddControlWord(group, ReadDestination(group));
                return;
            }
            // A backslash before a line break stands for \par.
            if (b == '\r' || b == '\n')
            {
                _position++;
                AddControlWord(group, new Par(group));
                return;
            }
            // A control symbol such as \~, \- or \{ is one non-letter character, with no parameter
            // and no delimiter.
            if (!IsLetter(b))
            {
                _position++;
                AddControlWord(group, new SpecialChar(group, ((char)b).ToString()));
                return;
            }

            int start = _position;
            while (_position < _data.Length && IsLetter(_data[_position])) _position++;
            string keyword = Encoding.ASCII.GetString(_data, start, _position - start);

            bool hasParameter = false;
            long parameter = 0;
            int parameterStart = _position;
            // A parameter is an optional minus sign followed by digits. A value too large for long
            // fails TryParse, and the word is then kept without a parameter.
            if (_position < _data.Length && (_data[_position] == '-' || IsDigit(_data[_position])))
            {
                _position++;
                while (_position < _data.Length && IsDigit(_data[_position])) _position++;
                string digits = Encoding.ASCII.GetString(_data, parameterStart, _position - parameterStart);
                hasParameter = long.TryParse(digits, out parameter);
            }

            ControlWord controlWord = CreateControlWord(group, keyword, hasParameter, parameter);
            AddControlWord(group, controlWord);

            // These three read their own delimiter and data, so the delimiter handling below must
            // not run for them.
            switch (controlWord.ControlWordType)
            {
                case ControlWordType.Bin:
                    ReadBin((Bin)controlWord);
                    return;
                case ControlWordType.U:
                    ReadUnicode(group, (U)controlWord);
                    return;
                case ControlWordType.Pict:
                    var pict = (Pict)controlWord;
                    pict.Position = _position;
                    // The picture data runs from just after \pict up to the group's closing brace.
                    // That brace is left for ReadGroup to consume.
                    pict.Length = SkipToGroupEnd() - pict.Position;
                    return;
            }

            // A line break that ends the word is kept (the writer writes it back), so the word stays apart from the text after it.
            while (_position < _data.Length && (_data[_position] == '\r' || _data[_position] == '\n'))
            {
                group.Sequences.Add(new Segmentation(group, (char)_data[_position++]));
            }
            // One space ends a control word and belongs to it; any further space is text.
            if (_position < _data.Length && _data[_position] == ' ')
            {
                group.Sequences.Add(new Segmentation(group, ' '));
                _position++;
            }

            ApplyDocumentSetting(group, keyword, hasParameter, (int)parameter);
        }

        ControlWord CreateControlWord(Group group, string keyword, bool hasParameter, long parameter)
        {
            ControlWord controlWord;
            switch (keyword)
            {
                case "bin": controlWord = new Bin(group); break;
                case "bullet": controlWord = new Bullet(group); break;
                case "cell": controlWord = new Cell(group); break;
                case "f": controlWord = new ControlWords.F(group); break;
                case "line": controlWord = new Line(group); break;
                case "par": controlWord = new Par(group); break;
                case "pict": controlWord = new Pict(group, keyword); break;
                case "plain": controlWord = new Plain(group); break;
                case "row": controlWord = new Row(group); break;
                case "tab": controlWord = new Tab(group); break;
                case "u": controlWord = new U(group); break;
                case "v": controlWord = new Hidden(group); break;
                case "emdash":
                case "emspace":
                case "endash":
                case "enspace":
                case "ldblquote":
                case "lquote":
                case "qmspace":
                case "rdblquote":
                case "rquote":
                    controlWord = new SpecialChar(group, keyword);
                    break;
                default: controlWord = new ControlWords.Unspecific(group, keyword); break;
            }

            if (hasParameter)
            {
                controlWord.HasParameter = true;
                // Values outside the int range go only to LongParameter, and Parameter is not set
                // for them.
                if (parameter > int.MaxValue || parameter < int.MinValue)
                {
                    controlWord.LongParameter = parameter;
                }
                else
                {
                    controlWord.Parameter = (int)parameter;
                }
            }
            return controlWord;
        }

        void AddControlWord(Group group, ControlWord controlWord)
        {
            // A group whose first word is a destination (\*, \fonttbl, \info, ...) holds no body text.
            bool isFirstWord = true;
            foreach (var sequence in group.Sequences)
            {
                if (sequence.SequenceType != SequenceType.Segmentation)
                {
                    isFirstWord = false;
                    break;
                }
            }
            // Segmentations before the word still leave it first, so "{ \fonttbl" counts. \bin
            // never marks a group as a destination.
            if (isFirstWord && controlWord.IsDestination && controlWord.ControlWordType != ControlWordType.Bin)
            {
                group.IsDestination = true;
            }
            group.Sequences.Add(controlWord);
        }

        void ApplyDocumentSetting(Group group, string keyword, bool hasParameter, int parameter)
        {
            switch (keyword)
            {
                case "uc":
                    if (hasParameter) group.UcValue = parameter;
                    break;
                case "deff":
                    if (hasParameter) _root.DefaultFontNumber = parameter;
                    break;
                case "adeff":
                    if (hasParameter) _root.DefaultBidiFontNumber = parameter;
                    break;
                case "ansicpg":
                    if (hasParameter && group == _root)
                    {
                        _root.AnsiCodePage = parameter;
                        try { _encoding = Encoding.GetEncoding(parameter); }
                        catch (Exception) { _encoding = RtfDocument.DefaultEncoding; }
                    }
                    break;
                case "ansi": _root.CharacterSet = CharacterSet.Ansi; break;
                case "mac": _root.CharacterSet = CharacterSet.Mac; break;
                case "pc": _root.CharacterSet = CharacterSet.Pc; break;
                case "pca": _root.CharacterSet = CharacterSet.Pca; break;
            }
        }

        /// <summary>
        /// \'hh: a byte in the code page of the current font. A lead byte of a double-byte code page
        /// and the byte after it become one DoubleByteCharacter.
        /// </summary>
        void ReadHex(Group group)
        {
            var hex = new Hex(group, ReadHexByte());
            AddControlWord(group, hex);

            // Hex bytes that come before the font table has been read are never paired.
            if (_root.FonttblGroup == null) return;
            var encoding = hex.Font.Encoding;
            if (encoding.IsSingleByte) return;
            if (!IsLeadByte(encoding.CodePage, hex.Parameter)) return;

            Sequence trailingSequence;
            // The trail byte may be another \'hh or a literal byte. A control word, a brace or the
            // end of the data leaves the lead byte as a single Hex.
            if (_position + 1 < _data.Length && _data[_position] == '\\' && _data[_position + 1] == '\'')
            {
                _position += 2;
                trailingSequence = new Hex(group, ReadHexByte());
            }
            else if (_position < _data.Length && _data[_position] != '\\' && _data[_position] != '{' && _data[_position] != '}')
            {
                trailingSequence = new PlainText(group, RtfDocument.DefaultEncoding.GetString(_data, _position, 1));
                _position++;
            }
            else
            {
                return;
            }

            // The lead Hex was the last sequence added, so removing it and adding the pair keeps
            // the order intact.
            group.Sequences.Remove(hex);
            var doubleByteCharacter = new DoubleByteCharacter(group, hex);
            doubleByteCharacter.TrailingSequence = trailingSequence;
            group.Sequences.Add(doubleByteCharacter);
        }

        int ReadHexByte()
        {
            int value = 0;
            // Reads at most two hex digits and stops at the first other byte. "\'4g" gives 4, and
            // "\'" followed by no hex digit gives 0.
            for (int i = 0; i < 2 && _position < _data.Length; i++)
            {
                int digit = HexValue(_data[_position]);
                if (digit < 0) break;
                value = value * 16 + digit;
                _position++;
            }
            return value;
        }

        /// <summary>
        /// {\*\keyword ...}: destinations the model works with are parsed; the others are kept as
        /// raw data from here to the end of the group.
        /// </summary>
        ControlWord ReadDestination(Group group)
        {
            var destination = new Destination(group);
            // A local position only looks ahead; _position stays just after \*.
            int position = _position;
            while (position < _data.Length && (_data[position] == '\r' || _data[position] == '\n' || _data[position] == ' ')) position++;

            string keyword = null;
            if (position < _data.Length && _data[position] == '\\')
            {
                int start = ++position;
                while (position < _data.Length && IsLetter(_data[position])) position++;
                keyword = Encoding.ASCII.GetString(_data, start, position - start);
            }

            // These destinations are not consumed here, so ReadGroup goes on to read their keyword
            // and contents as usual. A \* not followed by a control word has a null keyword and is
            // kept raw.
            switch (keyword)
            {
                case "ud":
                case "shpinst":
                case "shptxt":
                case "footnote":
                    return destination;
            }

            // The raw data starts right after \* and ends before the closing brace, which
            // ReadGroup then consumes.
            destination.Position = _position;
            destination.Length = SkipToGroupEnd() - _position;
            _position = destination.Position + destination.Length;
            return destination;
        }

        /// <summary>
        /// Moves to the closing brace of the current group (not past it) and returns its position.
        /// </summary>
        int SkipToGroupEnd()
        {
            int depth = 0;
            while (_position < _data.Length)
            {
                byte b = _data[_position];
                // Every backslash skips itself and the next byte, so \{, \} and \\ never change
                // the depth.
                if (b == '\\')
                {
                    if (StartsWithAt(_position, "\\bin"))
                    {
                        // \binN is followed by N raw bytes that may hold braces.
                        int p = _position + 4;
                        int start = p;
                        while (p < _data.Length && IsDigit(_data[p])) p++;
                        int length;
                        if (p > start && int.TryParse(Encoding.ASCII.GetString(_data, start, p - start), out length))
                        {
                            if (p < _data.Length && _data[p] == ' ') p++;
                            // The raw bytes are jumped over unread, and one space after N belongs
                            // to the word. Example: "\bin3 {}x" skips "{}x".
                            _position = p + length;
                            continue;
                        }
                    }
                    _position += 2;
                    continue;
                }
                if (b == '{') depth++;
                if (b == '}')
                {
                    if (depth == 0) return _position;
                    depth--;
                }
                _position++;
            }
            // With no closing brace, this returns the data length.
            return _position;
        }

        void ReadBin(Bin bin)
        {
            if (_position < _data.Length && _data[_position] == ' ')
            {
                bin.Segmentations.Add(new Segmentation(bin.Group, ' '));
                _position++;
            }
            bin.Position = _position;
            // The length is clamped to the bytes left and is never negative. Example: \bin10 with
            // 4 bytes left gives 4.
            bin.Length = Math.Max(0, Math.Min(bin.Parameter, _data.Length - _position));
            _position += bin.Length;
        }

        /// <summary>
        /// After \uN come the delimiter and as many ANSI stand-in characters as \uc says; both are
        /// kept in the U word so they are written back but add no text.
        /// </summary>
        void ReadUnicode(Group group, U u)
        {
            if (_position < _data.Length && _data[_position] == ' ')
            {
                u.Segmentations.Add(new Segmentation(group, ' '));
                _position++;
            }

            int skip = group.UcValue;
            while (skip > 0 && _position < _data.Length)
            {
                byte b = _data[_position];
                if (b == '{' || b == '}') break;
                if (b == '\\')
                {
                    if (_position + 1 < _data.Length && _data[_position + 1] == '\'')
                    {
                        _position += 2;
                        u.AnsiEquivalents.Add(new Hex(group, ReadHexByte()));
                        skip--;
                        continue;
                    }
                    break;
                }
                if (b == '\r' || b == '\n')
                {
                    _position++;
                    continue;
                }
                u.AnsiEquivalents.Add(new PlainText(group, _encoding.GetString(_data, _position, 1)));
                _position++;
                skip--;
            }
        }

        void ReadPlainText(Group group)
        {
            int start = _position;
            var text = new StringBuilder();
            while (_position < _data.Length)
            {
                byte b = _data[_position];
                if (b == '{' || b == '}' || b == '\\') break;
                // Line breaks and zero bytes are dropped, and the runs on either side are joined
                // into one PlainText.
                if (b == '\r' || b == '\n' || b == 0)
                {
                    if (_position > start) text.Append(_encoding.GetString(_data, start, _position - start));
                    _position++;
                    start = _position;
                    continue;
                }
                _position++;
            }
            if (_position > start) text.Append(_encoding.GetString(_data, start, _position - start));

            if (text.Length > 0)
            {
                group.Sequences.Add(new PlainText(group, text.ToString()));
            }
        }

        void SkipWhitespace()
        {
            while (_position < _data.Length && (_data[_position] == ' ' || _data[_position] == '\r' || _data[_position] == '\n' || _data[_position] == '\t')) _position++;
        }

        bool StartsWith(string text)
        {
            return StartsWithAt(_position, text);
        }

        bool StartsWithAt(int position, string text)
        {
            if (position + text.Length > _data.Length) return false;
            for (int i = 0; i < text.Length; i++)
            {
                if (_data[position + i] != text[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// The first bytes of two-byte characters in the East Asian code pages.
        /// </summary>
        static bool IsLeadByte(int codePage, int b)
        {
            // Any other code page gives no lead bytes, so hex bytes in it are never paired.
            switch (codePage)
            {
                case 932: return (b >= 0x81 && b <= 0x9F) || (b >= 0xE0 && b <= 0xFC);
                case 936:
                case 949:
                case 950: return b >= 0x81 && b <= 0xFE;
                case 1361: return (b >= 0x84 && b <= 0xD3) || (b >= 0xD8 && b <= 0xDE) || (b >= 0xE0 && b <= 0xF9);
                default: return false;
            }
        }

        static bool IsLetter(byte b)
        {
            // Only ASCII letters make up a keyword, so decoding keywords as ASCII is exact.
            return (b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z');
        }

        static bool IsDigit(byte b)
        {
            return b >= '0' && b <= '9';
        }

        static int HexValue(byte b)
        {
            if (b >= '0' && b <= '9') return b - '0';
            if (b >= 'a' && b <= 'f') return b - 'a' + 10;
            if (b >= 'A' && b <= 'F') return b - 'A' + 10;
            return -1;
        }
    }
}
