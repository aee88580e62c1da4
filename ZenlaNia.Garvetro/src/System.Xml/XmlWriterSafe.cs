using System.IO;
using System.Text;

namespace System.Xml
{
	/// <summary>
	/// An XmlWriter that drops characters XML 1.0 cannot hold (control characters, lone surrogates)
	/// from text and attribute values and writes nothing for null values, so saving free text never
	/// throws.
	/// </summary>
	public sealed class XmlWriterSafe : XmlWriter
	{
		readonly XmlWriter _inner;

		XmlWriterSafe(XmlWriter inner)
		{
			_inner = inner;
		}

		/// <summary>
		/// An existing XmlWriterSafe is returned as it is, so text is never cleaned twice by two
		/// wrappers.
		/// </summary>
		public static XmlWriterSafe Create(XmlWriter writer) => writer as XmlWriterSafe ?? new XmlWriterSafe(writer);
		public static XmlWriterSafe Create(Stream output, XmlWriterSettings settings) => new XmlWriterSafe(XmlWriter.Create(output, settings));
		public static XmlWriterSafe Create(string outputFileName, XmlWriterSettings settings) => new XmlWriterSafe(XmlWriter.Create(outputFileName, settings));
		public static XmlWriterSafe Create(TextWriter output, XmlWriterSettings settings) => new XmlWriterSafe(XmlWriter.Create(output, settings));
		public static XmlWriterSafe Create(StringBuilder output, XmlWriterSettings settings) => new XmlWriterSafe(XmlWriter.Create(output, settings));

		/// <summary>
		/// Null and empty input are returned unchanged, and so is any input with nothing to drop. A
		/// StringBuilder is only made at the first character to drop, and it starts with everything
		/// before that character.
		/// </summary>
		internal static string Clean(string text)
		{
			if(string.IsNullOrEmpty(text)) return text;
			StringBuilder sb = null;
			for(int i = 0; i < text.Length; i++)
			{
				var c = text[i];
				bool ok;
				// A high surrogate directly followed by a low one is a valid pair and is kept.
				// Either half on its own fails IsXmlChar and is dropped. Example: "a", U+0001, "b"
				// becomes "ab".
				if(char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
				{
					sb?.Append(c).Append(text[i + 1]);
					i++;
					continue;
				}
				ok = XmlConvert.IsXmlChar(c);
				if(!ok && sb == null) sb = new StringBuilder(text, 0, i, text.Length);
				if(ok) sb?.Append(c);
			}
			return sb == null ? text : sb.ToString();
		}

		public override WriteState WriteState => _inner.WriteState;
		public override XmlWriterSettings Settings => _inner.Settings;
		public override void Flush() => _inner.Flush();
		public override string LookupPrefix(string ns) => _inner.LookupPrefix(ns);
		public override void WriteBase64(byte[] buffer, int index, int count) => _inner.WriteBase64(buffer, index, count);
		public override void WriteCData(string text) => _inner.WriteCData(Clean(text));
		/// <summary>
		/// A character XML cannot hold is written as nothing, not as an entity.
		/// </summary>
		public override void WriteCharEntity(char ch) { if(XmlConvert.IsXmlChar(ch)) _inner.WriteCharEntity(ch); }
		/// <summary>
		/// Goes through WriteString so that chars get the same null check and cleaning as strings.
		/// </summary>
		public override void WriteChars(char[] buffer, int index, int count) => WriteString(new string(buffer, index, count));
		public override void WriteComment(string text) => _inner.WriteComment(Clean(text));
		public override void WriteDocType(string name, string pubid, string sysid, string subset) => _inner.WriteDocType(name, pubid, sysid, subset);
		public override void WriteEndAttribute() => _inner.WriteEndAttribute();
		public override void WriteEndDocument() => _inner.WriteEndDocument();
		public override void WriteEndElement() => _inner.WriteEndElement();
		public override void WriteEntityRef(string name) => _inner.WriteEntityRef(name);
		public override void WriteFullEndElement() => _inner.WriteFullEndElement();
		public override void WriteProcessingInstruction(string name, string text) => _inner.WriteProcessingInstruction(name, text);
		public override void WriteRaw(char[] buffer, int index, int count) => _inner.WriteRaw(buffer, index, count);
		public override void WriteRaw(string data) => _inner.WriteRaw(data);
		public override void WriteStartAttribute(string prefix, string localName, string ns) => _inner.WriteStartAttribute(prefix, localName, ns);
		public override void WriteStartDocument() => _inner.WriteStartDocument();
		public override void WriteStartDocument(bool standalone) => _inner.WriteStartDocument(standalone);
		public override void WriteStartElement(string prefix, string localName, string ns) => _inner.WriteStartElement(prefix, localName, ns);
		/// <summary>
		/// Null writes nothing instead of reaching the inner writer. Attribute values written as
		/// strings pass through here too.
		/// </summary>
		public override void WriteString(string text) { if(text != null) _inner.WriteString(Clean(text)); }
		public override void WriteSurrogateCharEntity(char lowChar, char highChar) => _inner.WriteSurrogateCharEntity(lowChar, highChar);
		public override void WriteWhitespace(string ws) => _inner.WriteWhitespace(ws);

		protected override void Dispose(bool disposing)
		{
			// The wrapper owns the inner writer and disposes it along with itself.
			if(disposing) _inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
