using System.IO;
using System.Text;
using Aspose.Words;
using Aspose.Words.Saving;
using ZenlaNia.Garvetro.Citations.Rtf;

namespace System
{
    /// <summary>
    /// RTF helpers: between RTF text and documents of the document model, and from plain text.
    /// </summary>
    public static partial class RtfUtility
    {
        /// <summary>
        /// A blank document with one empty paragraph.
        /// </summary>
        /// <summary>True if the text is an RTF document (as ZenlaNia's RtfUtility.IsRtf, which this assembly's class hides from its callers).</summary>
        public static bool IsRtf(string text) => text != null && text.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal);

        /// <summary>The text of an RTF document (ZenlaNia's string extension, for callers here that name the class).</summary>
        public static string RtfToPlainText(string rtf) => rtf.RtfToPlainText();

        public static Document CreateDocument()
        {
            return new Document();
        }

        public static string DocumentToRtf(Document document)
        {
            using (var stream = new MemoryStream())
            {
                document.Save(stream, new RtfSaveOptions());
                return Encoding.ASCII.GetString(stream.ToArray());
            }
        }

        public static string GetEmptyRtf()
        {
            return DocumentToRtf(CreateDocument());
        }

        /// <summary>
        /// The text as an RTF document; line breaks become paragraphs, other characters are escaped.
        /// </summary>
        public static string PlainTextToRtf(string text)
        {
            var builder = new RawRtfBuilder();
            builder.Append(text ?? string.Empty);
            return builder.Wrap();
        }

        /// <summary>
        /// Reads RTF into a document: one paragraph per paragraph of the text, its text in one run.
        /// </summary>
        /// <param name="fontName">The font of the runs; null for the document model's default.</param>
        /// <param name="skipEmptyParagraphs">Whether empty paragraphs are left out.</param>
        internal static Document RtfToDocument(string rtf, string fontName, bool skipEmptyParagraphs)
        {
            var rtfDocument = new RtfDocument();
            rtfDocument.ReadRtfString(rtf);

            var document = new Document();
            var body = document.Sections[0].Body;
            var lines = rtfDocument.BodyText.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                if (skipEmptyParagraphs && lines[i].Length == 0) continue;
                var paragraph = i == 0 ? body.Paragraphs[0] : (Paragraph)body.AppendChild(new Paragraph(document));
                if (lines[i].Length == 0) continue;
                var run = new Run(document, lines[i]);
                if (fontName != null) run.Font.Name = fontName;
                paragraph.AppendChild(run);
            }
            return document;
        }
    }
}
