/*
 * Holds the settings used to reach and query one online catalogue for a transformer. They are
 * filled either by the first constructor, which sets only the parent and an empty query settings
 * object, or by the XML constructor, which matches element names in a switch and reads each text
 * value. Save writes them back under an OnlineImportSettings element using names the reader
 * accepts, and Clone copies them into a settings object for another transformer. After reading,
 * any help context is applied to the query settings.
 */
using System;
using System.Xml;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// Connection, login and query settings for an online catalogue search.
	/// </summary>
	public class TransformerOnlineImportSettings : TransformerSettings
	{
		#region Fields

		string _databaseName;
		string _elementSet;
		string _username;
		bool _useGarvetro3WebService;
		bool _useGarvetro4WebService;
		string _password;
		string _group;
		TransformerOnlineQuerySettings _querySettings;
		string _serverAddress;
		int _port;
		/// <summary>
		/// Stays "Unknown" when the XML has no DatabaseType element; Save always writes it back.
		/// </summary>
		string _databaseType = "Unknown";
		/// <summary>
		/// Timeout in milliseconds.
		/// </summary>
		int _timeout = 30000;

		#endregion

		#region Constructor

		internal TransformerOnlineImportSettings(Transformer parent)
		{
			Transformer = parent;
			// Creating an empty query settings object here lets Save and Clone call into it on a
			// settings object that was never read from XML.
			_querySettings = new TransformerOnlineQuerySettings();
		}


		internal TransformerOnlineImportSettings(Transformer parent, XmlReader reader)
		{
			Transformer = parent;
			// Reads every node until the reader ends, not only until this element closes, so the
			// reader should be a subtree reader.
			while (reader.Read())
			{
				switch (reader.Name)
				{
					case "Flags":
						// The Flags element is kept in the inherited Code property; Save writes it
						// back only when it is not empty.
						Code = reader.ReadString();
						break;
					case "ServerAddress":
						_serverAddress = reader.ReadString();
						break;
					case "Port":
						// Convert.ToInt32 throws on text that is not a whole number, and nothing
						// here catches it, so one bad Port or Timeout value stops the whole read.
						_port = Convert.ToInt32(reader.ReadString());
						break;
					case "DatabaseName":
						// Database name and the three credentials are trimmed of surrounding
						// whitespace; server address, element set and database type are kept as
						// read.
						_databaseName = reader.ReadString().Trim();
						break;
					case "ElementSet":
						_elementSet = reader.ReadString();
						break;
					case "DatabaseType":
						_databaseType = reader.ReadString();
						break;
					case "Username":
						_username = reader.ReadString().Trim();
						break;
					case "Password":
						_password = reader.ReadString().Trim();
						break;
					case "Group":
						_group = reader.ReadString().Trim();
						break;
					case "QuerySettings":
						// Reading QuerySettings through its own subtree reader keeps its child
						// elements away from this switch; disposing it leaves the outer reader at
						// the element's end.
						using (var ssr = reader.ReadSubtree())
						{
							_querySettings = new TransformerOnlineQuerySettings(ssr);
						}
					
						break;
					case "Timeout":
						_timeout = Convert.ToInt32(reader.ReadString());
						// min is 1 second
						if (_timeout < 1000)
						{
							// A value under one second is not raised to the minimum but reset to
							// the default, so 500 becomes 30000 while 1000 is kept.
							_timeout = 30000;
						}
						break;
					case "HelpContext":
						HelpContext = new TransformerHelpContext(reader);
						break;
					case "UseGarvetroWebService":
					// Both the legacy name and the 3 name set the same flag; Save writes it under
					// the legacy name.
					case "UseGarvetro3WebService":
						_useGarvetro3WebService = Convert.ToBoolean(reader.ReadString());
						break;
					case "UseGarvetro4WebService":
						_useGarvetro4WebService = Convert.ToBoolean(reader.ReadString());
						break;
				}
			}

			// must be at the end
			if (HelpContext != null)
			{
				// Running after the loop means the query settings are in place whichever order
				// QuerySettings and HelpContext appear in.
				HelpContext.ApplyOnlineQuerySettings(_querySettings);
			}
		}

		#endregion

		#region Properties

		public string DatabaseName
		{
			get
			{
				return _databaseName;
			}
			set
			{
				_databaseName = value;
			}
		}

		public string DatabaseType
		{
			get
			{
				return _databaseType;
			}
			set
			{
				_databaseType = value;
			}
		}

		public string ElementSet
		{
			get
			{
				return _elementSet;
			}
			set
			{
				_elementSet = value;
			}
		}

		public string Group
		{
			get
			{
				return _group;
			}
			set
			{
				_group = value;
			}
		}

		public bool HasRestrictedAccess
		{
			get
			{
				// A "?" in any credential marks the catalogue as one that asks for login.
				return _password == "?" || _group == "?" || _username == "?";
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}

		public int Port
		{
			get
			{
				return _port;
			}
			set
			{
				_port = value;
			}
		}

		public TransformerOnlineQuerySettings QuerySettings
		{
			get
			{
				return _querySettings;
			}
		}

		public string ServerAddress
		{
			get
			{
				return _serverAddress;
			}
			set
			{
				_serverAddress = value;
			}
		}

		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				_username = value;
			}
		}

		[Obsolete]
		public bool UseGarvetroWebservice
		{
			// True when either web service flag is set.
			get { return _useGarvetro3WebService || _useGarvetro4WebService;  }
		}

		public bool UseGarvetro3Webservice
		{
			get
			{
				return _useGarvetro3WebService;
			}
			set
			{
				_useGarvetro3WebService = value;
			}
		}

		public bool UseGarvetro4Webservice
		{
			get
			{
				return _useGarvetro4WebService;
			}
			set
			{
				_useGarvetro4WebService = value;
			}
		}


		/// <summary>
		/// Has no setter, so the value comes only from the XML Timeout element, the default, or a
		/// clone.
		/// </summary>
		public int Timeout
		{
			get
			{
				return _timeout;
			}
		}

		Transformer Transformer { get; set; }
		#endregion

		#region Internal methods

		internal TransformerOnlineImportSettings Clone(Transformer newParent)
		{
			// Code and HelpContext are not copied to the clone.
			return new TransformerOnlineImportSettings(newParent)
			{
				_databaseName = _databaseName,
				_databaseType = _databaseType,
				_elementSet = _elementSet,
				_group = _group,
				_password = _password,
				_port = _port,
				_querySettings = _querySettings.Clone(),
				_serverAddress = _serverAddress,
				_timeout = _timeout,
				_useGarvetro3WebService = _useGarvetro3WebService,
				_useGarvetro4WebService = _useGarvetro4WebService,
				_username = _username
			};
		}

		internal void Save(XmlWriterSafe writer)
		{
			writer.WriteStartElement("OnlineImportSettings");
			writer.WriteElementString("ServerAddress", _serverAddress);
			writer.WriteElementString("Port", _port.ToString());
			writer.WriteElementString("DatabaseName", _databaseName);
			writer.WriteElementString("ElementSet", _elementSet);
			writer.WriteElementString("DatabaseType", _databaseType);
			writer.WriteElementString("Username", _username);
			writer.WriteElementString("Password", _password);
			writer.WriteElementString("Group", _group);
			writer.WriteElementString("Timeout", _timeout.ToString());

			if (!string.IsNullOrEmpty(Code))
			{
				writer.WriteElementString("Flags", Code);
			}

			if (HelpContext != null)
				HelpContext.Save(writer, "HelpContext");

			// The web service flags are written only when true, and reading defaults them to
			// false.
			if (UseGarvetro3Webservice)
			{
				writer.WriteElementString("UseGarvetroWebService", "true");
			}

			if (UseGarvetro4Webservice)
			{
				writer.WriteElementString("UseGarvetro4WebService", "true");
			}

			// Query settings are written last, nested inside OnlineImportSettings, matching the
			// subtree the reader expects.
			_querySettings.Save(writer);
			writer.WriteEndElement();
		}
		#endregion
	}
}
