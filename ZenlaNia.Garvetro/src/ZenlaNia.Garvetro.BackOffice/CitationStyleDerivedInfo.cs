namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// A citation style the user derived from a catalogue style (its master), as the back office
	/// stores it.
	/// </summary>
	public class CitationStyleDerivedInfo
	{
		public string Id { get; set; }

		public string MasterId { get; set; }

		public string Name { get; set; }
	}
}
