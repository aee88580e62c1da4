namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>The format a formatted text (knowledge item text, abstract, evaluation, table of contents) was given in.</summary>
	public enum TextFormat
	{
		Text,
		Rtf,
		Html,
		/// <summary>A reference's text as it stands in the bibliography (<see cref="Reference.ToString(TextFormat)"/>).</summary>
		Style
	}
}
