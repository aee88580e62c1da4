namespace ZenlaNia.Garvetro.WordAddIn.Interop
{
	/// <summary>
	/// Custom properties the add-in keeps in a Word document, stored under these names.
	/// </summary>
	public enum DocumentPropertyType
	{
		/// <summary>Whether placeholder field codes carry a copy of each cited reference's data (default: yes).</summary>
		IncludeReferenceData
	}
}
