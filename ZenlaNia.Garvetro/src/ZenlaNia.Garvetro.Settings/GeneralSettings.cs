using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// The user's general settings: name and initials, language, RTF font, date format, the known
	/// projects, the DbServer connection and the organisation settings the user imported.
	/// </summary>
	public class GeneralSettings : GarvetroSettingsBase
	{
		internal GeneralSettings(GarvetroSettingsProvider provider) : base(provider) { }

		/// <summary>Whether projects on network drives are cached locally.</summary>
		[DataMember]
		public bool AllowCache { get { return GetValueOrGetDefault(true); } set { SetValue(value); } }

		[DataMember]
		public string AzureAuthenticationToken { get { return GetValue<string>(); } set { SetValue(value); } }

		/// <summary>The format dates are shown in; empty for the culture's format.</summary>
		[DataMember]
		public string DateTimeFormat { get { return GetValue<string>(); } set { SetValue(value); } }

		/// <summary>The connection string of the DbServer, without a database; empty when none is set.</summary>
		[DataMember]
		public string DbServerConnectionString { get { return GetValue<string>(); } set { SetValue(value); } }

		[DataMember]
		public string DefaultFontForRtf { get { return GetValue<string>(); } set { SetValue(value); } }

		/// <summary>Whether a reference's year resolved adds the year of its original publication in brackets ("1960 [1924]").</summary>
		[DataMember]
		public bool IncludeOriginalPublicationForYearResolved { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }

		/// <summary>Whether placeholders may be used in publications when the service gives no verdict.</summary>
		[DataMember]
		public bool IsPlaceholdersFeatureAllowed { get { return GetValueOrGetDefault(true); } set { SetValue(value); } }

		[DataMember]
		public string Initials { get { return GetValue<string>(); } set { SetValue(value); } }

		[DataMember]
		public KnownProjectCollection KnownProjects { get { return GetValueOrCreateInstance<KnownProjectCollection>(); } set { SetValue(value); } }

		/// <summary>The organisation settings imported, each checked for updates.</summary>
		[DataMember]
		public List<OrganizationSettingImportInfo> OrganizationSettings => GetValueOrCreateInstance<List<OrganizationSettingImportInfo>>();

		[DataMember]
		public SettingsCacheFolder SettingsCacheFolder { get { return GetValueOrGetDefault(SettingsCacheFolder.LocalApplicationData); } set { SetValue(value); } }

		[DataMember]
		public string SupportKey { get { return GetValue<string>(); } set { SetValue(value); } }

		/// <summary>The language of the user interface; the system's when none is set.</summary>
		[DataMember]
		public CultureInfo UICulture { get { return GetValueOrGetDefault(CultureInfo.InstalledUICulture); } set { SetValue(value); } }

		[DataMember]
		public string UserName { get { return GetValue<string>(); } set { SetValue(value); } }

		/// <summary>
		/// "&lt;name&gt;, &lt;date&gt;" on one line; the date in <see cref="DateTimeFormat"/>, or the
		/// culture's short date and time when none is set.
		/// </summary>
		public string GetCreationOrModificationText(string name, DateTime dateTime)
		{
			var date = string.IsNullOrEmpty(DateTimeFormat) ? dateTime.ToString("g") : dateTime.ToString(DateTimeFormat);
			return string.IsNullOrEmpty(name) ? date : name + ", " + date;
		}

		/// <summary>Drops known projects whose file is gone and duplicates (<see cref="KnownProjectCollection.Validate"/>).</summary>
		internal void ValidateKnownProjects() => KnownProjects.Validate();

		/// <summary>
		/// Reads to the end of the reader. Elements named as a text setting of this group are taken
		/// wherever they appear; "UICulture" holds a culture name. Other elements are ignored.
		/// </summary>
		internal void LoadC4Settings(XmlReader r, Version version)
		{
			while (r.Read())
			{
				if (r.NodeType != XmlNodeType.Element) continue;

				switch (r.Name)
				{
					case "DateTimeFormat":
						DateTimeFormat = r.ReadElementContentAsString();
						break;
					case "DefaultFontForRtf":
						DefaultFontForRtf = r.ReadElementContentAsString();
						break;
					case "Initials":
						Initials = r.ReadElementContentAsString();
						break;
					case "SupportKey":
						SupportKey = r.ReadElementContentAsString();
						break;
					case "UICulture":
						var name = r.ReadElementContentAsString();
						if (!string.IsNullOrEmpty(name)) UICulture = CultureInfo.GetCultureInfo(name);
						break;
					case "UserName":
						UserName = r.ReadElementContentAsString();
						break;
				}
			}
		}
	}
}
