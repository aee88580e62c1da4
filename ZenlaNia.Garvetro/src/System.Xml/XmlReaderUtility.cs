using System.Threading.Tasks;

namespace System.Xml
{
	/// <summary>
	/// Reading helpers shared by the settings and transformer files.
	/// </summary>
	public static class XmlReaderUtility
	{
		/// <summary>
		/// Advances to the next start element; false once the reader is at its end.
		/// </summary>
		public static bool ReadToElement(this XmlReader reader)
		{
			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element) return true;
			}
			return false;
		}

		public static async Task<bool> ReadToElementAsync(this XmlReader reader)
		{
			while(await reader.ReadAsync())
			{
				if(reader.NodeType == XmlNodeType.Element) return true;
			}
			return false;
		}

		/// <summary>
		/// Loads the document from XML text without resolving DTDs or external entities.
		/// </summary>
		public static void LoadFromString(this XmlDocument document, string xml)
		{
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
			using(var stringReader = new IO.StringReader(xml))
			using(var reader = XmlReader.Create(stringReader, settings))
			{
				document.Load(reader);
			}
		}

		/// <summary>
		/// Loads the document from a stream, as <see cref="LoadFromString"/> does from text.
		/// </summary>
		public static void LoadXmlSafe(this XmlDocument document, IO.Stream stream)
		{
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
			using(var reader = XmlReader.Create(stream, settings))
			{
				document.Load(reader);
			}
		}
	}
}
