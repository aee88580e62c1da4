using System;
using System.Collections.Generic;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// What the settings of each transformer part share: a flags code and the help shown for it.
	/// </summary>
	public abstract class TransformerSettings : MarshalByRefObject
	{
		public string Code { get; set; }

		public TransformerHelpContext HelpContext { get; set; }
	}

	/// <summary>
	/// Help for a transformer: the wizard page it belongs to and the transformer's own help text.
	/// </summary>
	public class TransformerHelpContext
	{
		public TransformerHelpContext()
		{
		}

		/// <summary>
		/// Reads a HelpContext element: an optional helpContext attribute naming the page, and the
		/// help text as its content.
		/// </summary>
		internal TransformerHelpContext(XmlReader reader)
		{
			if(reader.MoveToAttribute("helpContext") && Enum.TryParse(reader.Value, out HelpContext helpContext))
				HelpContextEx = helpContext;
			reader.MoveToElement();
			Text = reader.ReadString();
		}

		public HelpContext HelpContextEx { get; set; }

		public string Text { get; set; }

		/// <summary>
		/// The query settings of the catalogue this help belongs to, so the help can show which
		/// search attributes it offers.
		/// </summary>
		public TransformerOnlineQuerySettings QuerySettings { get; private set; }

		internal void ApplyOnlineQuerySettings(TransformerOnlineQuerySettings querySettings)
		{
			QuerySettings = querySettings;
		}

		internal void Save(XmlWriterSafe writer, string localName)
		{
			writer.WriteStartElement(localName);
			if(HelpContextEx != HelpContext.None)
				writer.WriteAttributeString("helpContext", HelpContextEx.ToString());
			writer.WriteString(Text);
			writer.WriteEndElement();
		}
	}

	public class TransformerFileImportSettings : TransformerSettings
	{
		public TransformerFileImportSettings()
		{
		}

		internal TransformerFileImportSettings(XmlReader reader)
		{
			while(reader.Read())
			{
				if(reader.NodeType != XmlNodeType.Element) continue;
				switch(reader.Name)
				{
					case "Flags":
						Code = reader.ReadString();
						break;
					case "FirstLineIsHeader":
						FirstLineIsHeader = Convert.ToBoolean(reader.ReadString());
						break;
					case "HelpContext":
						HelpContext = new TransformerHelpContext(reader);
						break;
				}
			}
		}

		/// <summary>
		/// For tabular files: the first line names the columns and is no record.
		/// </summary>
		public bool FirstLineIsHeader { get; set; }

		/// <summary>
		/// The file dialog filter of the files this import reads, per two-letter language.
		/// </summary>
		public Dictionary<string, string> SupportedFileTypeStrings { get; } = new Dictionary<string, string>();

		public void AddSupportedFileTypeString(string fileDialogFilter, string language)
		{
			SupportedFileTypeStrings[language] = fileDialogFilter;
		}

		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("FileImportSettings");
			if(!string.IsNullOrEmpty(Code)) writer.WriteElementString("Flags", Code);
			writer.WriteElementString("FirstLineIsHeader", FirstLineIsHeader.ToString().ToLowerInvariant());
			HelpContext?.Save(writer, "HelpContext");
			writer.WriteEndElement();
		}
	}

	public class TransformerFileExportSettings : TransformerSettings
	{
		public TransformerFileExportSettings()
		{
		}

		internal TransformerFileExportSettings(XmlReader reader)
		{
			while(reader.Read())
			{
				if(reader.NodeType != XmlNodeType.Element) continue;
				switch(reader.Name)
				{
					case "Flags":
						Code = reader.ReadString();
						break;
					case "HelpContext":
						HelpContext = new TransformerHelpContext(reader);
						break;
				}
			}
		}

		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("FileExportSettings");
			if(!string.IsNullOrEmpty(Code)) writer.WriteElementString("Flags", Code);
			HelpContext?.Save(writer, "HelpContext");
			writer.WriteEndElement();
		}
	}
}
