/*
 * Wraps one node of an OpenDocument text and reports its outline level and its plain-text
 * equivalent. The constructor reads text:outline-level once. Text maps line breaks, paragraphs and
 * tabs to control characters and returns text and whitespace nodes unchanged, while Text2 returns
 * the node's full InnerText without that mapping.
 */
using System;
using System.Globalization;
using System.Xml;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
    class TextNode
    {
        #region Fields

        XmlNode _xmlNode;
        /// <summary>
        /// -1 means there is no parseable text:outline-level; otherwise this holds the level minus
        /// one, so "1" becomes 0.
        /// </summary>
        int _outlineLevel = -1;
        #endregion

        public int OutlineLevel
        {
            get
            {
                return _outlineLevel;
            }
        }

        public string Text2
        {
            get
            {
                return _xmlNode.InnerText;
            }
        }
        /// <summary>
        /// Replaces whitespace characters with the right symbol
        /// </summary>
        public string Text
        {
            get
            {
                switch (_xmlNode.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (_xmlNode.LocalName)
                        {
                            // http://docs.oasis-open.org/office/v1.2/os/OpenDocument-v1.2-os-part1.html#__RefHeading__1417453_253892949
                            // "Inserting Line Breaks" should be <text:p> if not first node in paragraph or if parent is "note-body". Otherwise it is an empty paragraph which should be inserted.
                            case "line-break": 
                            case "p":
                                // Only a first child whose parent is not note-body yields an empty
                                // string. A node with earlier siblings, any child of note-body, or
                                // a node without a parent yields a newline.
                                if (XmlNode.ParentNode != null)
                                {
                                    if (XmlNode.PreviousSibling == null && (XmlNode.ParentNode.LocalName.Equals("note-body", StringComparison.Ordinal) == false)) return String.Empty;
                                }
                                return Environment.NewLine; // "\r\n"
                            case "tab":
                                return "\t";
                        }
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.Whitespace:
                        return _xmlNode.Value;
                }
                // Elements other than line-break, p and tab, and all other node types, contribute
                // no text.
                return string.Empty;
            }
        }
        internal XmlNode XmlNode
        {
            get { return _xmlNode; }
        }
        internal TextNode(XmlNode xmlNode)
        {
            _xmlNode = xmlNode;
            try
            {
                if (_xmlNode.Attributes != null && _xmlNode.Attributes["text:outline-level"] != null)
                {
                    short value;
                    // TryParse guards the conversion, so a non-numeric or out-of-range value keeps
                    // _outlineLevel at -1 instead of throwing.
                    bool resultValue = Int16.TryParse(_xmlNode.Attributes["text:outline-level"].Value, out value);
                    if(resultValue)_outlineLevel = Convert.ToInt16(_xmlNode.Attributes["text:outline-level"].Value, CultureInfo.InvariantCulture) - 1;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged as a warning and rethrown unchanged, so callers still
                // receive it.
                Log.Warning(ex, String.Empty, ex.Message, null);
                throw;
            }
        }
    }
}
