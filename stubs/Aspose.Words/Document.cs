// Stand-in for Aspose.Words (a paid document library): the node tree of a document, reduced to
// what the placeholder preview, the tagged-text conversion and the composers use. Written from its callers.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Aspose.Words.Saving;

namespace Aspose.Words
{
    public enum Underline { None, Single }

    public enum BreakType { ParagraphBreak }

    public enum ImportFormatMode { UseDestinationStyles, KeepSourceFormatting }

    public enum SaveFormat { Text }

    public abstract class Node
    {
        public CompositeNode ParentNode { get; internal set; }

        public abstract Node Clone(bool isCloneChildren);
    }

    public abstract class CompositeNode : Node
    {
        readonly List<Node> _children = new List<Node>();

        internal List<Node> Children { get { return _children; } }

        public Node InsertAfter(Node newChild, Node refChild)
        {
            newChild.ParentNode = this;
            _children.Insert(refChild == null ? 0 : _children.IndexOf(refChild) + 1, newChild);
            return newChild;
        }

        public Node AppendChild(Node newChild)
        {
            newChild.ParentNode = this;
            _children.Add(newChild);
            return newChild;
        }
    }

    /// <summary>A live view of the children of one type.</summary>
    public class NodeCollection<T> : IEnumerable<T> where T : Node
    {
        readonly CompositeNode _parent;

        internal NodeCollection(CompositeNode parent) { _parent = parent; }

        List<T> Items
        {
            get { return _parent.Children.FindAll(node => node is T).ConvertAll(node => (T)node); }
        }

        public int Count { get { return Items.Count; } }

        public T this[int index] { get { return Items[index]; } }

        public void Add(T node) { _parent.AppendChild(node); }

        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Font
    {
        public string Name { get; set; }
        public double Size { get; set; }
        public Color HighlightColor { get; set; }
        public Underline Underline { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Subscript { get; set; }
        public bool Superscript { get; set; }

        internal Font Clone()
        {
            return (Font)MemberwiseClone();
        }
    }

    public class Run : Node
    {
        public Run(Document document, string text)
        {
            Text = text;
            Font = new Font { Name = "Arial", Size = 10 };
        }

        public string Text { get; set; }

        public Font Font { get; internal set; }

        public override Node Clone(bool isCloneChildren)
        {
            return new Run(null, Text) { Font = Font.Clone() };
        }
    }

    public class Paragraph : CompositeNode
    {
        public Paragraph(Document document) { }

        public NodeCollection<Run> Runs { get { return new NodeCollection<Run>(this); } }

        public override Node Clone(bool isCloneChildren)
        {
            var paragraph = new Paragraph(null);
            if (isCloneChildren) foreach (var run in Runs) paragraph.AppendChild(run.Clone(true));
            return paragraph;
        }
    }

    public class Body : CompositeNode
    {
        public NodeCollection<Paragraph> Paragraphs { get { return new NodeCollection<Paragraph>(this); } }

        public override Node Clone(bool isCloneChildren)
        {
            var body = new Body();
            if (isCloneChildren) foreach (var paragraph in Paragraphs) body.AppendChild(paragraph.Clone(true));
            return body;
        }
    }

    public class Section : CompositeNode
    {
        public Section(Document document)
        {
            AppendChild(new Body());
        }

        public Body Body { get { return (Body)Children.Find(node => node is Body); } }

        public override Node Clone(bool isCloneChildren)
        {
            var section = new Section(null);
            section.Children.Clear();
            section.AppendChild(Body.Clone(isCloneChildren));
            return section;
        }
    }

    public class Document : CompositeNode
    {
        /// <summary>A blank document: one section with one empty paragraph.</summary>
        public Document()
        {
            var section = new Section(this);
            section.Body.AppendChild(new Paragraph(this));
            AppendChild(section);
        }

        public NodeCollection<Section> Sections { get { return new NodeCollection<Section>(this); } }

        public Node ImportNode(Node srcNode, bool isImportChildren, ImportFormatMode importFormatMode)
        {
            return srcNode.Clone(isImportChildren);
        }

        public override Node Clone(bool isCloneChildren)
        {
            var document = new Document();
            document.Children.Clear();
            if (isCloneChildren) foreach (var section in Sections) document.AppendChild(section.Clone(true));
            return document;
        }

        /// <summary>
        /// Writes the document; RTF is the one format this stand-in writes. Fonts and highlight
        /// colours go into the font and colour tables, each paragraph ends with \par.
        /// </summary>
        public void Save(Stream stream, SaveOptions saveOptions)
        {
            var fonts = new List<string>();
            var colors = new List<Color>();
            var body = new StringBuilder();

            foreach (var section in Sections)
            {
                var paragraphs = section.Body.Paragraphs;
                for (int p = 0; p < paragraphs.Count; p++)
                {
                    if (p > 0) body.Append("\\par\r\n");
                    foreach (var run in paragraphs[p].Runs)
                    {
                        var font = run.Font;
                        var name = string.IsNullOrEmpty(font.Name) ? "Arial" : font.Name;
                        if (!fonts.Contains(name)) fonts.Add(name);
                        body.Append("{\\f").Append(fonts.IndexOf(name));
                        if (font.Size > 0) body.Append("\\fs").Append((int)System.Math.Round(font.Size * 2));
                        if (font.Bold) body.Append("\\b");
                        if (font.Italic) body.Append("\\i");
                        if (font.Underline == Underline.Single) body.Append("\\ul");
                        if (font.Subscript) body.Append("\\sub");
                        else if (font.Superscript) body.Append("\\super");
                        if (!font.HighlightColor.IsEmpty)
                        {
                            var color = Color.FromArgb(font.HighlightColor.R, font.HighlightColor.G, font.HighlightColor.B);
                            if (!colors.Contains(color)) colors.Add(color);
                            body.Append("\\highlight").Append(colors.IndexOf(color) + 1);
                        }
                        body.Append(' ').Append(Escape(run.Text)).Append('}');
                    }
                }
            }

            var rtf = new StringBuilder("{\\rtf1\\ansi\\ansicpg1252\\deff0{\\fonttbl");
            for (int i = 0; i < fonts.Count; i++) rtf.Append("{\\f").Append(i).Append(' ').Append(fonts[i]).Append(";}");
            rtf.Append("}{\\colortbl;");
            foreach (var color in colors) rtf.Append("\\red").Append(color.R).Append("\\green").Append(color.G).Append("\\blue").Append(color.B).Append(';');
            rtf.Append("}\r\n\\pard ").Append(body).Append("\\par\r\n}");

            var bytes = Encoding.ASCII.GetBytes(rtf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The document's text in the format: as plain text, its paragraphs' runs one line a paragraph.</summary>
        public string ToString(SaveFormat saveFormat)
        {
            var lines = new List<string>();
            foreach (var section in Sections)
                foreach (var paragraph in section.Body.Paragraphs)
                {
                    var line = new StringBuilder();
                    foreach (var run in paragraph.Runs) line.Append(run.Text);
                    lines.Add(line.ToString());
                }
            return string.Join("\r\n", lines);
        }

        static string Escape(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                if (c == '\\' || c == '{' || c == '}') result.Append('\\').Append(c);
                else if (c == '\t') result.Append("\\tab ");
                else if (c == '\n') result.Append("\\line ");
                else if (c == '\r') continue;
                else if (c > 127) result.Append("\\u").Append((int)(short)c).Append('?');
                else result.Append(c);
            }
            return result.ToString();
        }
    }
}
