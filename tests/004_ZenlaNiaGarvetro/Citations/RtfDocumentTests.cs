using System.IO;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro.Citations.Rtf;

namespace Garvetro.Tests.Citations
{
    public class RtfDocumentTests
    {
        const string Rtf = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}{\*\generator Writer 1.0;}" +
            @"\pard\f0\fs20 Caf\'e9 \u8364? cited \{Miller 2019: 12-14\} and \{""see ""#2\}.{\super\chftn}{\footnote\pard {\super\chftn} Note \{Smith 2020\}.}" +
            @"{\pict\pngblip 89504e47}\par}";

        [Fact]
        public void ReadsPlaceholdersInBodyAndFootnotesAndWritesTheRestBack()
        {
            var path = Path.GetTempFileName();
            var target = path + ".out.rtf";
            File.WriteAllText(path, Rtf);
            try
            {
                var document = new RtfDocument();
                document.ReadFile(path);

                Assert.StartsWith("Caf\u00e9 \u20ac cited {Miller 2019: 12-14}", document.BodyText);
                Assert.DoesNotContain("Note", document.BodyText);
                var body = document.Range.FindPlaceholders().Select((DynamicRange range) => range.Text).ToList();
                Assert.Equal(new[] { "{Miller 2019: 12-14}", "{\"see \"#2}" }, body);
                Assert.Equal("{Smith 2020}", document.Footnotes[0].Range.FindPlaceholders()[0].Text);

                var placeholder = document.Range.FindPlaceholders()[0];
                placeholder.Text = "(Miller 2019)";
                document.Save(target);

                var written = File.ReadAllText(target);
                Assert.Contains(@"{\*\generator Writer 1.0;}", written);
                Assert.Contains(@"\pngblip 89504e47}", written);
                var reread = new RtfDocument();
                reread.ReadFile(target);
                Assert.Contains("cited (Miller 2019) and", reread.BodyText);
                Assert.Contains("{Smith 2020}", reread.Footnotes[0].Text);
            }
            finally
            {
                File.Delete(path);
                File.Delete(target);
            }
        }
    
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
            Assert.Equal(rtf, document.Rtf);
        }
    }
}
