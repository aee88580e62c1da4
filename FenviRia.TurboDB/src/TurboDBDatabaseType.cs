namespace FenviRia.TurboDB
{
	/// <summary>
	/// Specifies common database constants.
	/// </summary>
	public enum TurboDBDatabaseType
	{
		/// <summary>Each table of the database is stored in a separate file in a specific directory</summary>
		Directory,
		/// <summary>Each database is stored in a separate file</summary>
		SingleFile
	}
}
