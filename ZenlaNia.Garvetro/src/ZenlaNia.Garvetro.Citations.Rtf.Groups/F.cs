using System;
using System.Text;
using ZenlaNia.Garvetro.Citations.Rtf.ControlWords;

namespace ZenlaNia.Garvetro.Citations.Rtf.Groups
{
    /// <summary>
    /// One font of the font table, e.g. {\f1\fcharset204 Arial;}. Its number comes from the \f word
    /// and its encoding from \cpg or \fcharset; without either the document code page is used.
    /// </summary>
    [Serializable]
    class F : Group
    {
        /// <summary>
        /// This field is not serialized. It is null again after deserialization and is worked out
        /// again on first use.
        /// </summary>
        [NonSerialized]
        Encoding _encoding;

        internal F(Group parent) : base(parent) { }

        internal override GroupType GroupType
        {
            get { return GroupType.F; }
        }

        internal int Number
        {
            get
            {
                var controlWord = GetControlWordByKeyword("f", false);
                // A font with no \f word takes the document's default font number.
                return controlWord == null ? Root.DefaultFontNumber : controlWord.Parameter;
            }
        }

        internal Encoding Encoding
        {
            get
            {
                // The encoding is worked out once per font and then cached.
                if (_encoding == null)
                {
                    int codePage = Root.AnsiCodePage;
                    var cpg = GetControlWordByKeyword("cpg", false);
                    var fcharset = GetControlWordByKeyword("fcharset", false);

                    // A positive \cpg wins over \fcharset. \cpg0 or a missing \cpg falls through
                    // to \fcharset.
                    if (cpg != null && cpg.Parameter > 0)
                    {
                        codePage = cpg.Parameter;
                    }
                    else if (fcharset != null)
                    {
                        codePage = CodePageOfCharset(fcharset.Parameter, codePage);
                    }

                    // A code page that cannot be loaded falls back to the default encoding, so an
                    // odd font never stops reading.
                    try
                    {
                        _encoding = Encoding.GetEncoding(codePage);
                    }
                    catch (Exception)
                    {
                        _encoding = RtfDocument.DefaultEncoding;
                    }
                }
                return _encoding;
            }
        }

        /// <summary>
        /// Maps an RTF \fcharset number to a Windows code page.
        /// </summary>
        static int CodePageOfCharset(int charset, int ansiCodePage)
        {
            switch (charset)
            {
                case 77: return 10000;
                case 128: return 932;
                case 129: return 949;
                case 130: return 1361;
                case 134: return 936;
                case 136: return 950;
                case 161: return 1253;
                case 162: return 1254;
                case 163: return 1258;
                case 177: return 1255;
                case 178: return 1256;
                case 186: return 1257;
                case 204: return 1251;
                case 222: return 874;
                case 238: return 1250;
                case 255: return 437;
                // Any charset not listed keeps the document code page from \ansicpg.
                default: return ansiCodePage;
            }
        }
    }
}
