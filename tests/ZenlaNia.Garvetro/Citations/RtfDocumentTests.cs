using System.IO;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro.Citations.Rtf;

namespace Garvetro.Tests.Citations
{
    public class RtfDocumentTests
    {
        [Fact]
        public void SkipsTheAnsiStandInsOfUnicodeCharactersAndCopiesBinaryDataUnread()
        {
            var path = Path.GetTempFileName();
            var target = path + ".out.rtf";
            File.WriteAllBytes(path, System.Text.Encoding.ASCII.GetBytes(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\uc2 A\u8364\'80\'80B{\*\objdata \bin4 }{\}}C{\uc1\u-3913 ?}\par}"));
            try
            {
                var document = new RtfDocument();
                document.ReadFile(path);
                Assert.Equal("A\u20acBC\uf0b7\n", document.BodyText.Replace("\r\n", "\n"));

                document.Save(target);
                var written = File.ReadAllText(target);
                Assert.Contains(@"\u8364\'80\'80B", written);
                Assert.Contains(@"{\*\objdata \bin4 }{\}}", written);
            }
            finally
            {
                File.Delete(path);
                File.Delete(target);
            }
        }
    
        [Fact]
        public void ReadsFieldResultsUnicodeGroupsAndDoubleByteCharactersAndWritesThemUnchanged()
        {
            const string rtf = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\froman\fcharset0{\*\panose 02020603050405020304}Times New Roman;}{\f1\fmodern\fcharset128 MS Gothic;}}{\stylesheet{\ql Normal;}}{\info{\title T}}" +
                @"\pard\plain \f0 A {\field{\*\fldinst HYPERLINK ""x""}{\fldrslt {\ul link}}} B {\upr{\f0 abc}{\*\ud{\f0 abc}}} \f1\'82\'a0 \f0\{X 2019\}\par}";
            var document = new RtfDocument();
            document.ReadRtfString(rtf);

            Assert.Equal("A link B abc \u3042 {X 2019}", document.BodyText.TrimEnd('\r', '\n'));
            Assert.Equal("{X 2019}", document.Range.FindPlaceholders()[0].Text);
            // Reading and writing the document back leaves the RTF unchanged character for
            // character.
            Assert.Equal(rtf, document.Rtf);
        }

        [Fact]
        public void SavesADocumentReadFromAStringToTheTargetFile()
        {
            const string rtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\pard Text \{Miller 2019\}.\par}";
            var target = Path.GetTempFileName();
            try
            {
                var document = new RtfDocument();
                document.ReadRtfString(rtf);
                document.Save(target);
                Assert.Equal(rtf, File.ReadAllText(target));
            }
            finally
            {
                File.Delete(target);
            }
        }
    }
}
