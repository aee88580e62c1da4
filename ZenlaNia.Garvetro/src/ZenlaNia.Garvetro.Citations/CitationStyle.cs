using System;
using System.Xml;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// How citations and the bibliography are formatted: one rule set each for citations in the
    /// text, in footnotes and for the bibliography.
    /// </summary>
    public class CitationStyle
    {
        public CitationStyle()
        {
            BibliographyRuleSet = new BibliographyRuleSet();
            InTextCitationRuleSet = new InTextCitationRuleSet();
            FootnoteRuleSet = new FootnoteRuleSet();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The style file; its name without extension goes into the names of formatted documents.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>The id of the catalogue style this style was derived from (empty for a style of its own).</summary>
        public string MasterId { get; set; }

        /// <summary>The style's name among the makers' styles, beside the Name that users see.</summary>
        public string InternalName { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        /// <summary>The version of the style's content, as its file gives it.</summary>
        public string ContentVersion { get; set; }

        string _notes;

        /// <summary>The user's notes on the style (edited in the style editor's property panel); a change makes the style <see cref="Dirty"/>.</summary>
        public string Notes
        {
            get { return _notes; }
            set { if (value == _notes) return; _notes = value; Dirty = true; }
        }

        public BibliographyRuleSet BibliographyRuleSet { get; private set; }

        public InTextCitationRuleSet InTextCitationRuleSet { get; private set; }

        public FootnoteRuleSet FootnoteRuleSet { get; private set; }

        /// <summary>
        /// Set while the style has changes that are not in its file (its notes, or its name changed in the citation style editor);
        /// the editor clears it on saving.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Reads a style file: the root element CitationStyle with the attributes Id and Name, e.g.
        /// &lt;CitationStyle Id="..." Name="Author Year"/&gt;, and, where given, MasterId, InternalName, ModifiedBy,
        /// ModifiedOn (an XML date), ContentVersion and Notes.
        /// </summary>
        public static CitationStyle Load(string fileName)
        {
            var document = new XmlDocument();
            document.Load(fileName);
            var root = document.DocumentElement;
            if (root == null || root.Name != "CitationStyle") throw new FormatException("\"" + fileName + "\" is no citation style file.");

            return new CitationStyle
            {
                Id = new Guid(root.GetAttribute("Id")),
                Name = root.GetAttribute("Name"),
                MasterId = root.GetAttribute("MasterId"),
                InternalName = root.GetAttribute("InternalName"),
                ModifiedBy = root.GetAttribute("ModifiedBy"),
                ModifiedOn = root.HasAttribute("ModifiedOn") ? XmlConvert.ToDateTime(root.GetAttribute("ModifiedOn"), XmlDateTimeSerializationMode.RoundtripKind) : (DateTime?)null,
                ContentVersion = root.GetAttribute("ContentVersion"),
                _notes = root.GetAttribute("Notes"),
                FileName = fileName
            };
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
