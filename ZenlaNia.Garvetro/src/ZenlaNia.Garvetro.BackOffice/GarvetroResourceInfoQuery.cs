namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// A query for resources of the back office (transformers, OpenURL resolvers) by name,
	/// culture and subject area.
	/// </summary>
	public abstract class GarvetroResourceInfoQuery : ServiceInfoQuery
	{
		public string Name { get; set; }

		public string Culture { get; set; }

		public ConcentrationArea ConcentrationArea { get; set; }
	}

	/// <summary>
	/// The subject area a resource serves; the back office knows the areas by number, and None
	/// asks for all.
	/// </summary>
	public enum ConcentrationArea
	{
		None
	}

	/// <summary>
	/// Who may use a catalogue.
	/// </summary>
	public enum TransformerAccess
	{
		Free,
		Restricted
	}
}
