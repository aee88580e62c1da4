// Stand-in for Aspose.Words (a paid document library): the builder that writes runs at the end of
// a document in the current font. Written from its callers.
namespace Aspose.Words
{
    public class DocumentBuilder
    {
        public DocumentBuilder(Document document)
        {
            Document = document;
            Font = new Font { Name = "Arial", Size = 10 };
            MoveToDocumentEnd();
        }

        public Document Document { get; private set; }

        public Font Font { get; private set; }

        public Underline Underline
        {
            get { return Font.Underline; }
            set { Font.Underline = value; }
        }

        public Paragraph CurrentParagraph { get; private set; }

        public void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            var lines = text.Replace("\r\n", "\r").Split('\r');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0) InsertBreak(BreakType.ParagraphBreak);
                if (lines[i].Length > 0) CurrentParagraph.AppendChild(new Run(Document, lines[i]) { Font = Font.Clone() });
            }
        }

        public void Writeln(string text)
        {
            Write(text);
            InsertBreak(BreakType.ParagraphBreak);
        }

        public void Writeln()
        {
            InsertBreak(BreakType.ParagraphBreak);
        }

        public void InsertBreak(BreakType breakType)
        {
            var body = (Body)CurrentParagraph.ParentNode;
            CurrentParagraph = (Paragraph)body.InsertAfter(new Paragraph(Document), CurrentParagraph);
        }

        public void MoveToDocumentEnd()
        {
            var sections = Document.Sections;
            var paragraphs = sections[sections.Count - 1].Body.Paragraphs;
            if (paragraphs.Count == 0) sections[sections.Count - 1].Body.AppendChild(new Paragraph(Document));
            CurrentParagraph = paragraphs[paragraphs.Count - 1];
        }
    }
}
