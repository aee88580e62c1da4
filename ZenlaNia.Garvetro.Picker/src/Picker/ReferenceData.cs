/*
 * Holds one search result read from XML. Load scans the reader for Person, Id, ReferenceTypeId,
 * Title and Year elements and joins the authors' last names. It then sets IsValid and builds a
 * display ShortTitle, appending a localized reference-type label within a length limit.
 * Serialization is lopsided: ReadXml goes through Load, while WriteXml writes RawData verbatim,
 * which Load never sets.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using ZenlaNia.Garvetro.Picker.Properties;

namespace ZenlaNia.Garvetro.Picker {
    internal class ReferenceData : IXmlSerializable {
       
        /// <summary>
        /// The public parameterless constructor lets XmlSerializer create instances of this
        /// IXmlSerializable type.
        /// </summary>
        public ReferenceData() { }
        
        #region Constructors
        internal ReferenceData(XmlReader reader) {
            Load(reader);
        }
        #endregion

        #region Properties
        internal string Author { get; set; }
        internal bool Checked { get; set; }
        internal string Id { get; set; }
        internal bool IsValid { get; set; }
        internal string RawData { get; set; }
        internal string ShortTitle { get; set; }
        internal string Title { get; set; }
        internal string Year { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Reads to the end of the reader and matches element names at any depth, so a later
        /// element of the same name overwrites an earlier value.
        /// </summary>
        internal void Load(XmlReader xmlReader) {
            try {
                String referenceTypeId = String.Empty;
                //Authors
                StringBuilder authors = new StringBuilder();
                //Basic searching for Lastnames
                while(xmlReader.Read()) {
                    if(xmlReader.NodeType == XmlNodeType.Element) {
                        switch(xmlReader.Name) {
                            //Loading author
                            case "Person":
                                //Copy subtree into another reader!
                                using (var personReader = xmlReader.ReadSubtree()) {
                                    // The subtree reader confines the LastName search to this
                                    // Person, and only its first LastName is used. For example,
                                    // Smith then Jones gives " Smith; Jones", with a leading
                                    // space.
                                    if (personReader.ReadToFollowing("LastName")) {
                                        if (authors.Length > 0) {
                                            authors.Append(";");
                                        }
                                        authors.AppendFormat(" {0}", personReader.ReadString());
                                    }
                                    // Disposing the subtree reader leaves the outer reader on the
                                    // Person end tag, and continue resumes the read loop.
                                    continue;
                                }
                            //Loading Id
                            case "Id":
                                Id = xmlReader.ReadString();
                                continue;
                            case "ReferenceTypeId":
                                referenceTypeId = xmlReader.ReadString();
                                continue;
                            //Loading Title
                            case "Title":
                                Title = xmlReader.ReadString();
                                continue;
                            //Loading Year
                            case "Year":
                                Year = xmlReader.ReadString();

                                continue;
                        }
                    }
                }
                
                Author = authors.ToString();
                // A reference counts as valid with an author or a title. The chain below uses the
                // richest combination available, e.g. " Smith", "2001", "X" gives " Smith
                // (2001):X".
                IsValid = (!String.IsNullOrEmpty(Author) || !String.IsNullOrEmpty(Title));
                //Building Shorttitle
                if(!String.IsNullOrEmpty(Author) && !String.IsNullOrEmpty(Title) && !String.IsNullOrEmpty(Year)) ShortTitle = String.Format("{0} ({1}):{2}", Author, Year, Title);
                else if(!String.IsNullOrEmpty(Author) && !String.IsNullOrEmpty(Year)) ShortTitle = String.Format("{0} ({1})", Author, Year);
                else if(!String.IsNullOrEmpty(Author) && !String.IsNullOrEmpty(Title)) ShortTitle = String.Format("{0} :{1}", Author, Title);
                else if(!String.IsNullOrEmpty(Year) && !String.IsNullOrEmpty(Title)) ShortTitle = String.Format("({0}) :{1}", Year, Title);
                else if(!String.IsNullOrEmpty(Author)) ShortTitle = Author;
                else if(!String.IsNullOrEmpty(Title)) ShortTitle = Title;

                //Reference-type displaying in ShortTitle
                if (!String.IsNullOrEmpty(referenceTypeId)) {
                    Boolean shortened = false;

                    // Trims two characters per pass until the title plus the type id fits in 70.
                    // For example, 75 title and 4 id characters end at a 65-character title, and
                    // then "..." is appended.
                    while (ShortTitle.Length + referenceTypeId.Length > 70) {
                        ShortTitle = ShortTitle.Substring(0, ShortTitle.Length - 2);
                        shortened = true;
                    }

                    if (shortened) ShortTitle += "...";
                    // The label comes from the resource "ReferenceTypeId_" plus the id; the
                    // label's own length is not counted in the 70 limit.
                    ShortTitle += " [" + Resources.ResourceManager.GetString("ReferenceTypeId_" + referenceTypeId) + "]";
                }
                   
            }
            catch(Exception ex) {
                // Any failure is traced and marks the reference invalid; fields already assigned
                // keep their values.
                PickerEngine.Trace(ex);
                IsValid = false;
            }
        }

        /// <summary>
        /// RawData is written as-is, without escaping.
        /// </summary>
        private void Save(XmlWriter writer) {
            writer.WriteRaw(RawData);
        }

        #region IXmlSerializable-Members

        /// <summary>
        /// IXmlSerializable convention: no schema is provided.
        /// </summary>
        public XmlSchema GetSchema() {
            return null;
        }

        public void ReadXml(XmlReader reader) {
            Load(reader);
        }

        public void WriteXml(XmlWriter writer) {
            Save(writer);
        }
        #endregion
        #endregion
        
    }
}
