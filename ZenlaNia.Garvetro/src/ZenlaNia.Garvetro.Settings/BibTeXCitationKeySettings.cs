using System;
using System.Runtime.Serialization;
using System.Xml;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// Whether references get BibTeX citation keys and TeX support.
	/// </summary>
	[GarvetroSettings(CloudSync = true)]
	public class BibTeXCitationKeySettings : GarvetroSettingsBase
	{
		internal BibTeXCitationKeySettings(GarvetroSettingsProvider provider) : base(provider) { }

		[DataMember]
		public bool IsCitationKeyEnabled { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }

		[DataMember]
		public bool IsTeXEnabled { get { return GetValueOrGetDefault(false); } set { SetValue(value); } }

		/// <summary>The folder TeX publications were last chosen from; empty when none was.</summary>
		[DataMember]
		public string TeXProjectFolder { get { return GetValueOrGetDefault(string.Empty); } set { SetValue(value); } }

		/// <summary>The LaTeX cite commands that placeholders for TeX editors are written with.</summary>
		[DataMember]
		public LaTeXCiteCommandCollection LaTeXCiteCommands => GetValueOrCreateInstance<LaTeXCiteCommandCollection>();

		/// <summary>
		/// Reads to the end of the reader; "IsCitationKeyEnabled" and "IsTeXEnabled" elements are
		/// taken wherever they appear, other elements are ignored.
		/// </summary>
		internal void LoadC4Settings(XmlReader r, Version version)
		{
			while (r.Read())
			{
				if (r.NodeType != XmlNodeType.Element) continue;

				switch (r.Name)
				{
					case "IsCitationKeyEnabled":
						IsCitationKeyEnabled = r.ReadElementContentAsBoolean();
						break;
					case "IsTeXEnabled":
						IsTeXEnabled = r.ReadElementContentAsBoolean();
						break;
				}
			}
		}
	}
}
