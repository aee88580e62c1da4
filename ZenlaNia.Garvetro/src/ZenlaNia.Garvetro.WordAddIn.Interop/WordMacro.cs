namespace ZenlaNia.Garvetro.WordAddIn.Interop
{
	/// <summary>
	/// The VBA macros of the add-in's Word template that the add-in runs (by these names) through <see cref="VBABridge"/>.
	/// </summary>
	public enum WordMacro
	{
		/// <summary>Inserts an ADDIN field inside a content control at a range; returns the field.</summary>
		AddGarvetroPlaceholderField,
		/// <summary>Replaces the results of placeholder fields by their formatted citations (WordPlaceholderCitation[]); returns true on success.</summary>
		RebuildPlaceholders,
		/// <summary>Writes new codes into fields (WordField[], string[]); returns true on success.</summary>
		UpdateFieldCode
	}
}
