/*
 * Builds an XML fragment of search terms in a caller's StringBuilder through one shared static
 * writer. Calls must run Create, then AddSearchTerm or AddRangeSearchTerm as often as needed, then
 * Close, which ends the SearchTerms root, closes the writer and clears it. Adding before Create or
 * after Close fails on the null writer, and a second Create replaces the current writer.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.IEPicker
{
	[ComVisible(false)]
	internal static class SearchTermFactory
	{
		private static XmlWriter _writer;
		
		internal static void AddSearchTerm(SearchTerm searchTerm)
		{
			_writer.WriteStartElement("SearchTerm");				
			// bool.ToString writes "True" or "False".
			_writer.WriteElementString("BeginGroup",searchTerm.BeginGroup.ToString());
			_writer.WriteElementString("EndGroup",searchTerm.EndGroup.ToString());
			_writer.WriteElementString("Operator",searchTerm.Operator);
			_writer.WriteElementString("Text",searchTerm.Text);
			_writer.WriteElementString("SearchAttributeType",searchTerm.SearchAttribute);
			_writer.WriteEndElement();	
		}
		internal static void AddRangeSearchTerm(List<SearchTerm> searchTerms)
		{
			foreach (SearchTerm searchTerm in searchTerms)
			{
				AddSearchTerm(searchTerm);
			}
		}
		internal static void Close()
		{
			_writer.WriteEndElement();
			_writer.Close();
			_writer = null;
		}
		internal static void Create(StringBuilder output)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			_writer = XmlWriter.Create(output, settings);
			_writer.WriteStartElement("SearchTerms");
		}
	}
}
