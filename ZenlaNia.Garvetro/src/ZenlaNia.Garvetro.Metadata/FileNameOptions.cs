namespace ZenlaNia.Garvetro.Metadata
{
	/// <summary>What joins the parts of a file name built from a reference's values.</summary>
	public enum FileNameSeparator
	{
		None,
		Dash,
		Underline,
		Period,
		Comma
	}

	/// <summary>Which end of a too long file name is cut.</summary>
	public enum FileNameTrimType
	{
		None,
		FromStart,
		FromEnd
	}
}
