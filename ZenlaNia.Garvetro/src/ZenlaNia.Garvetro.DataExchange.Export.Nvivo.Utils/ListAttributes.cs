using System;
using System.Collections.Generic;

namespace ZenlaNia.Garvetro.DataExchange.Export.Nvivo.Utils
{
	/// <summary>
	/// The attributes of the references' classification in the NVivo project, by name, with the fixed id each export
	/// gives them. The exporter writes every reference's value for each of them.
	/// </summary>
	public static class ListAttributes
	{
		/// <summary>
		/// Keys are matched with the default ordinal comparer, so names must match exactly,
		/// including case ("Page count"). "Date" and "Dates" are separate attributes. Each id is
		/// fixed, so an attribute keeps the same Guid in every export. A name added twice makes the
		/// initializer throw, so the first use of ListAttributes fails with a
		/// TypeInitializationException.
		/// </summary>
		public static readonly Dictionary<string, Guid> ListAttributeDictionary = new Dictionary<string, Guid>
		{
			{ "Secondary Author", new Guid("8C188643-4E76-4173-8F34-2393D5FB6050") },
			{ "Tertiary Author", new Guid("75600EBA-CC5A-4869-9334-ABDCD353A601") },
			{ "Type of Work", new Guid("125794DF-32B3-403C-91E9-19F281AB93A1") },
			{ "Subsidiary Author", new Guid("33AC76C1-D245-4A55-A505-C07DE42D1EF7") },
			{ "Reprint Edition", new Guid("9A4442AA-3B8F-43CA-8AD5-033D8B6B3DE7") },
			{ "Reviewed Item", new Guid("A6C2ABF1-218C-4C5C-9CA0-F01F53CD0961") },
			{ "Accession Number", new Guid("D41520D6-062D-4C14-AF58-7B6B8C88C5FA") },
			{ "Label", new Guid("AAC9F892-B04D-4021-9DBC-176939460D3F") },
			{ "URL", new Guid("F44B4313-BA66-4B95-97A5-23B19B131BA0") },
			{ "File Attachments", new Guid("1C66068F-601B-47A1-8FE4-064D3C3479C3") },
			{ "Figure", new Guid("EA7A6A3D-2394-4399-AF06-C3460DA016ED") },
			{ "Caption", new Guid("2FAF8F6C-8813-4E95-93A8-4FD1DBA255DC") },
			{ "Database Provider", new Guid("C56ACBB4-F593-4DB3-93F7-D3AC2E6CD3CE") },
			{ "Added to Library", new Guid("316213C0-0C67-426C-AD3D-C304E82A1A6F") },
			{ "ISBN/ISSN", new Guid("2FB035BF-AAF3-47A1-A4F3-882F876F7024") },
			{ "Reference Type", new Guid("F407C9DD-8A76-420B-AAC0-F27DF74C2F7B") },
			{ "Author", new Guid("BDFE025B-88B0-4C96-AB57-5AED3FFFAED1") },
			{ "Year", new Guid("AC26918E-D4E4-4856-A12D-23D165472E60") },
			{ "Title", new Guid("D284C940-CBB8-4D75-B781-DB35ADCCBC4D") },
			{ "Secondary Title", new Guid("6BFB078D-EB47-47C7-B89D-E4CB92261B4F") },
			{ "Place Published", new Guid("E9B4B319-ABF6-4024-865A-9355CEABE791") },
			{ "Publisher", new Guid("3A6508A9-86F4-4000-A978-11B71B1A68B6") },
			{ "Volume", new Guid("C5A021D7-7B81-4CCD-BCB0-73741DA2B802") },
			{ "Number of Volumes", new Guid("A2BEAA94-0DD3-4B68-907E-9FA346A850E7") },
			{ "Number", new Guid("81CBBE03-6BBB-444E-9553-2B3A3448021E") },
			{ "Pages", new Guid("EE73A023-C4A5-4E12-A6B4-4806054526FC") },
			{ "Tertiary Title", new Guid("2810892F-1431-4B6A-B680-3F840C87F5E5") },
			{ "Edition", new Guid("EA9C6A3D-AF0F-49BF-BF71-77D59CCA8A14") },
			{ "Date", new Guid("EBA87162-3D2E-47A7-84E2-3E31D195A47B") },
			{ "Short Title", new Guid("1238709C-89AD-4C47-A73D-8C90F5884AC9") },
			{ "DOI", new Guid("1142F84F-DF39-4CA4-922B-375E534BC590") },
			{ "Original Publication", new Guid("DA931345-15FE-493E-B8C3-BB86895ECF0A") },
			{ "Custom 1", new Guid("3E210A9F-BF20-44DE-B664-87052C47F009") },
			{ "Custom 2", new Guid("B89B332F-210E-4D0F-BFCC-D73CD6C47607") },
			{ "Custom 3", new Guid("B469AE9A-DAD1-4D8A-A9BC-3FD631462B58") },
			{ "Custom 4", new Guid("C514EEB4-E6FD-46C2-A540-D0B96223DBDA") },
			{ "Custom 5", new Guid("601CE26A-F586-4F70-99A7-CE276A30555F") },
			{ "Custom 6", new Guid("4A7B18D6-2523-40F6-8300-015FA1F1CDED") },
			{ "Custom 7", new Guid("787FE57E-EBD1-41E2-867F-9ECB0933430B") },
			{ "Keywords", new Guid("5891E684-6F31-4B00-ADDE-A424955E0BD0") },
			{ "Access Date", new Guid("CE3377E7-45EC-4193-87DD-3BF16F10E3A2") },
			{ "Custom 8", new Guid("6FEF85D7-67D4-4FAE-A814-7EE69AECAA87") },
			{ "Custom 9", new Guid("5703361A-2622-4632-A08F-5188C514F85E") },
			{ "Translated Author", new Guid("6D497F07-0B17-4349-92BE-848998460207") },
			{ "Translated Title", new Guid("5A54A095-2A75-4619-824C-FC21F92E78FF") },
			{ "Name of Database", new Guid("44EE9EF8-6F9A-4C79-B26F-A077C275FAC7") },
			{ "Language", new Guid("8BE00DBD-FCD5-40E9-83AE-7EB6B0EC715A") },
			{ "Last Updated", new Guid("0D812BD2-F19B-4572-9790-8AC52F0F18E5") },
			{ "Author Address", new Guid("D244453C-F494-48C4-BD2C-6CC2CBED6A49") },
			{ "In", new Guid("3D1D6F86-4B5E-47E6-9487-EFCBA38AF5A4") },
			{ "Call Number", new Guid("1E39052A-1F44-4CAE-885E-3A268D815643") },
			{ "Section", new Guid("79D7D65D-2AA6-4522-A170-2C2A4EA69D6E") },
			{ "Conference Name", new Guid("653A3243-E1C0-4DFC-8945-FE2F3C69FF04") },
			{ "Country", new Guid("7F9060FD-594A-45E6-96A7-0EA2DBE78C86") },
			{ "Editor", new Guid("ED19A010-78A0-4543-9156-3A11052EB413") },
			{ "Organization", new Guid("107A2F64-C78A-4B20-BE79-9D7646A9F822") },
			{ "Volume Number", new Guid("B6F67BA5-96D7-44C1-8CD0-9DBFB46EA193") },
			{ "Affiliation", new Guid("C816D1ED-F432-441C-89C6-D3A144EA5DD7") },
			{ "Page count", new Guid("70E73523-7E04-4D35-9BB0-10B171787E41") },
			{ "Periodical", new Guid("E68868A6-75E8-4461-86AE-4685782BA840") },
			{ "Dates", new Guid("AE062ED6-0451-4991-A5D8-5B40657F8511") },
		};
	}
}
