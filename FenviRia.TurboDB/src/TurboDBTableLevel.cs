namespace FenviRia.TurboDB
{
	/// <summary>
	/// Specifies the size of RAM information.
	/// </summary>
	public enum TurboDBTableLevel
	{
		/// <summary>Option selected: less memory than other options, which result in faster retrieval</summary>
		Level1,
		/// <summary>Option selected: will use more memory than <code>Level1</code> but less than the <code>Level3 / Level4</code> options</summary>
		Level2,
		/// <summary>Option selected: slowest way requiring less memory</summary>
		Level3,
		/// <summary>Not implemented yet</summary>
		Level4
	}
}
