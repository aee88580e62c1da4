/*
 * An XmlDocument for content that carries a separate styles document. XPath navigation is pointed
 * at that styles document when the navigated node is office:styles or one of its direct children,
 * and without a StylesDocument it navigates like a plain XmlDocument.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
    class XmlDocumentWithStyles : XmlDocument
    {
        XmlDocument _stylesDocument;

        protected override XPathNavigator CreateNavigator(XmlNode node)
        {
            var xpathNavigator = base.CreateNavigator(node);

            if (_stylesDocument == null)
                return xpathNavigator;

            // Matching uses the qualified name, so only the prefix office counts here.
            if (node.Name.Equals("office:styles"))
            {
                // The returned navigator starts at the styles document's root, not at the node
                // passed in.
                return _stylesDocument.CreateNavigator();
            }
            if (node.ParentNode != null && node.ParentNode.Name.Equals("office:styles"))
            {
                return _stylesDocument.CreateNavigator();
            }

            return xpathNavigator;
        }

        public XmlDocument StylesDocument
        {
            get
            {
                return _stylesDocument;
            }
            set
            {
                _stylesDocument = value;
            }
        }
    }
}
