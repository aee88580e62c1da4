namespace ZenlaNia.WordProcessing
{
	/// <summary>The format that a composer gives its text in (<see cref="ZenlaNia.Garvetro.Composition.IComposer.Compose"/>).</summary>
	public enum TextFormat
	{
		PlainText,
		Rtf
	}
}
