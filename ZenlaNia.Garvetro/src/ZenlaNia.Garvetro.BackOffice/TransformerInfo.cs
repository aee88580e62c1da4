using System;

namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// A transformer as the back office lists it: enough to ask for updates and to fetch the file.
	/// </summary>
	public class TransformerInfo
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public string Version { get; set; }

		public BackOfficeEntityStatus Status { get; set; }
	}

	/// <summary>
	/// Data exchange settings the back office hands out: the catalogues an ISBN is looked up in
	/// when the chosen ones find nothing.
	/// </summary>
	public class DataExchangeSettingsInfo
	{
		public Guid[] IsbnFallback { get; set; }
	}
}
