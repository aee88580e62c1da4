namespace FenviRia.TurboDB
{
	/// <summary>
	/// Specifies the editing mode for a <see cref="TurboDBDataRowView"/> object.
	/// </summary>
	public enum EditMode
	{
		/// <summary>Nothing is allowed: read-only data </summary>
		None,
		/// <summary>An existing row can be edited </summary>
		Edit,
		/// <summary>A new row can be added</summary>
		Add
	}
}
