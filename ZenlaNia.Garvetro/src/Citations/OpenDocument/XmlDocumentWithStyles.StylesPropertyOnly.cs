/*
 * XmlDocument that also carries a separate XML document holding styles.
 */
using System.Xml;

namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
	class XmlDocumentWithStyles : XmlDocument
	{
		#region Properties

		internal XmlDocument StylesDocument { get; set; }

        #endregion
    }
}
