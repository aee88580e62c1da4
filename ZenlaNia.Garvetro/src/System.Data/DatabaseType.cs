namespace System.Data
{
	/// <summary>
	/// The database engine behind a connection or a transaction scope.
	/// </summary>
	public enum DatabaseType
	{
		Unknown = 0,
		Sqlite = 1,
		SQLite = Sqlite,
		SqlServer = 2
	}
}
