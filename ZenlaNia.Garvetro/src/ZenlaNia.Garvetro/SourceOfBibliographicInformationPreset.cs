namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The known sources of a reference's bibliographic information. The member name is stored in
	/// the field; its localized name is the Enums resource "SourceOfBibliographicInformationPreset_{name}".
	/// </summary>
	public enum SourceOfBibliographicInformationPreset
	{
		PublisherBrochure,
		OriginalSource,
		LibraryCatalog,
		BooksellerCatalog,
		InformationProvider
	}
}
