using System;
using System.IO;
using System.Text;
using System.Xml;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Describes one source or target format: its record layout, the mapping from record lines to
	/// reference fields, and, where it has them, the settings of a file import or export and of a
	/// catalogue search. It is stored as a Transformer XML file (*.GarvetroTX).
	/// </summary>
	public class Transformer : MarshalByRefObject
	{
		#region Fixed ids

		public static readonly Guid WorldCatTransformerId = new Guid("9D0D8C73-0C8A-4C26-9F0B-6E2E8C5B5F01");
		public static readonly Guid CrossRefTransformerId = new Guid("2B4A7C3E-5A1D-4E8F-B6C2-7D9E0F1A2B03");
		public static readonly Guid MendeleyTransfromerId = new Guid("6C1E2D3F-4A5B-4C6D-8E7F-9A0B1C2D3E04");
		public static readonly Guid ZoteroTransformerId = new Guid("7D2F3E4A-5B6C-4D7E-9F8A-0B1C2D3E4F05");

		#endregion

		#region Properties

		public Guid Id { get; set; }

		public string Name { get; set; }

		public string DisplayName => string.IsNullOrEmpty(Name) ? FileName : Name;

		public string FileName { get; set; }

		public string Version { get; set; } = "1.0";

		public BackOfficeEntityStatus Status { get; set; } = BackOfficeEntityStatus.Enabled;

		/// <summary>
		/// Shipped with the program or downloaded from the catalogue; only these are updated.
		/// </summary>
		public bool BuiltIn { get; set; }

		/// <summary>
		/// The version of the transformer format the file was written for. From 2 on, online
		/// queries use the configured operator words and groups.
		/// </summary>
		public Version GarvetroVersion { get; set; } = new Version(2, 0);

		public InformationProviderType Provider { get; set; }

		/// <summary>
		/// The character set of a Z39.50 catalogue's records.
		/// </summary>
		public SubEncoding SubEncoding { get; set; }

		public RecordLayout RecordLayout { get; set; }

		public Mapping Mapping { get; set; }

		public TransformerFileImportSettings FileImportSettings { get; set; }

		public TransformerFileExportSettings FileExportSettings { get; set; }

		public TransformerOnlineImportSettings OnlineImportSettings { get; set; }

		/// <summary>How a BibTeX export transformer writes its entries; null for the others.</summary>
		public BibTeXExportSettings BibTeXExportSettings { get; set; }

		/// <summary>How an export writes keywords and person names.</summary>
		public TransformerFieldEditing FieldEditing { get; set; } = new TransformerFieldEditing();

		/// <summary>
		/// What this transformer can do, from the settings it has.
		/// </summary>
		public TransformerType TransformerType
		{
			get
			{
				var type = TransformerType.None;
				if(FileImportSettings != null) type |= TransformerType.FileImport;
				if(FileExportSettings != null) type |= TransformerType.FileExport;
				if(OnlineImportSettings != null) type |= TransformerType.OnlineImport;
				return type;
			}
		}

		/// <summary>
		/// Has an id and a record layout, and an import transformer has a mapping too.
		/// </summary>
		public bool IsValid
		{
			get
			{
				if(Id == Guid.Empty || RecordLayout == null) return false;
				if((FileImportSettings != null || OnlineImportSettings != null) && Mapping == null) return false;
				return true;
			}
		}

		#endregion

		#region Load and Save

		/// <summary>
		/// Reads a Transformer element. RecordLayout must come before Mapping, which reads the
		/// layout's format.
		/// </summary>
		public void Load(Stream stream, string fileName)
		{
			FileName = fileName;
			var settings = new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
			using(var reader = XmlReader.Create(stream, settings))
			{
				if(!reader.ReadToFollowing("Transformer")) throw new XmlException("No Transformer element.");
				while(reader.ReadToElement())
				{
					switch(reader.Name)
					{
						case "Id":
							Id = new Guid(reader.ReadString());
							break;
						case "Name":
							Name = reader.ReadString();
							break;
						case "Version":
							Version = reader.ReadString();
							break;
						case "Status":
							Status = (BackOfficeEntityStatus)Enum.Parse(typeof(BackOfficeEntityStatus), reader.ReadString());
							break;
						case "BuiltIn":
							BuiltIn = Convert.ToBoolean(reader.ReadString());
							break;
						case "GarvetroVersion":
							GarvetroVersion = new Version(reader.ReadString());
							break;
						case "Provider":
							Provider = (InformationProviderType)Enum.Parse(typeof(InformationProviderType), reader.ReadString());
							break;
						case "SubEncoding":
							SubEncoding = (SubEncoding)Enum.Parse(typeof(SubEncoding), reader.ReadString());
							break;
						case "RecordLayout":
							using(var subtree = reader.ReadSubtree())
								RecordLayout = new RecordLayout(subtree, this);
							break;
						case "Mapping":
							using(var subtree = reader.ReadSubtree())
								Mapping = new Mapping(subtree, RecordLayout ?? new RecordLayout(this));
							break;
						case "FileImportSettings":
							using(var subtree = reader.ReadSubtree())
								FileImportSettings = new TransformerFileImportSettings(subtree);
							break;
						case "FileExportSettings":
							using(var subtree = reader.ReadSubtree())
								FileExportSettings = new TransformerFileExportSettings(subtree);
							break;
						case "BibTeXExportSettings":
							using(var subtree = reader.ReadSubtree())
								BibTeXExportSettings = BibTeXExportSettings.Load(subtree);
							break;
						case "FieldEditing":
							using(var subtree = reader.ReadSubtree())
								FieldEditing = TransformerFieldEditing.Load(subtree);
							break;
						case "OnlineImportSettings":
							using(var subtree = reader.ReadSubtree())
								OnlineImportSettings = new TransformerOnlineImportSettings(this, subtree);
							break;
					}
				}
			}
			Mapping?.Validate();
		}

		public void Save(Stream stream)
		{
			var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
			using(var writer = XmlWriterSafe.Create(stream, settings))
			{
				writer.WriteStartElement("Transformer");
				writer.WriteElementString("Id", Id.ToString());
				writer.WriteElementString("Name", Name);
				writer.WriteElementString("Version", Version);
				writer.WriteElementString("Status", Status.ToString());
				writer.WriteElementString("BuiltIn", BuiltIn.ToString().ToLowerInvariant());
				writer.WriteElementString("GarvetroVersion", GarvetroVersion.ToString());
				writer.WriteElementString("Provider", Provider.ToString());
				if(SubEncoding != SubEncoding.None) writer.WriteElementString("SubEncoding", SubEncoding.ToString());
				RecordLayout?.Save(writer);
				Mapping?.Save(writer);
				FileImportSettings?.Save(writer);
				FileExportSettings?.Save(writer);
				OnlineImportSettings?.Save(writer);
				BibTeXExportSettings?.Save(writer);
				FieldEditing?.Save(writer);
				writer.WriteEndElement();
			}
		}

		#endregion

		/// <summary>A copy to customise (written and read back, so that it shares no settings with this one); not built in, with an Id of its own.</summary>
		public Transformer Clone()
		{
			var clone = new Transformer();
			using(var stream = new MemoryStream())
			{
				Save(stream);
				stream.Position = 0;
				clone.Load(stream, FileName);
			}
			clone.BuiltIn = false;
			clone.Id = Guid.NewGuid();
			return clone;
		}

		/// <summary>Sets the help text of the transformer's file export (its language is the text's; one text is kept).</summary>
		public void AddHelpContext(TransformerType transformerType, string text, string twoLetterISOLanguageName)
		{
			var settings = FileExportSettings ?? (FileExportSettings = new TransformerFileExportSettings());
			if(settings.HelpContext == null) settings.HelpContext = new TransformerHelpContext();
			settings.HelpContext.Text = text;
		}

		/// <summary>The transformer's file name from its name: "&lt;name&gt;.GarvetroTX".</summary>
		public void GenerateFileName()
		{
			FileName = Path2.GetValidFileName(Name) + ".GarvetroTX";
		}

		public override string ToString() => DisplayName ?? Id.ToString();
	}
}
