using System.ComponentModel;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>
	/// Contains possible copy directions, e.g. SQL to SQLite.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ProjectCopyDirection
	{
		/// <summary>
		/// The project will be copied from SQL to SQL.
		/// </summary>
		SqlToSql,
		/// <summary>
		/// The project will be copied from SQL to SQLite.
		/// </summary>
		SqlToSqlite,
		/// <summary>
		/// The project will be copied from SQlite to SQL.
		/// </summary>
		SqliteToSql,
		/// <summary>
		/// The project will be copied from SQlite to SQLite.
		/// </summary>
		SqliteToSqlite
	};
}
