namespace ZenlaNia.Garvetro.Citations
{
	/// <summary>
	/// The formatted citations of one Word placeholder, handed to the add-in's RebuildPlaceholders macro,
	/// which finds the placeholder's field by <see cref="Tag"/> and writes the text units into its result.
	/// </summary>
	public class WordPlaceholderCitation
	{
		public string Tag { get; set; }

		public ITextUnit[] TextUnits { get; set; }
	}
}
