namespace ZenlaNia.Garvetro.BackOffice
{
	public enum BackOfficeEntityStatus
	{
		Enabled,
		Disabled,
		Deleted
	}

	/// <summary>
	/// The vendor behind a catalogue or database, where the program treats it specially.
	/// </summary>
	public enum InformationProviderType
	{
		None,
		EBSCO
	}

	/// <summary>
	/// The back office's API controllers; the name is the URL path segment.
	/// </summary>
	public enum ControllerType
	{
		Transformer,
		Cover,
		DataExchange,
		AddOns,
		CitationStyle,
		Hunter,
		OpenUrl,
		Bookstore
	}
}
