/*
 * Opens a SQLite connection from either a project file path or a full connection string. The
 * provider's connection is wrapped, and typed commands and transactions come straight from it.
 * Each factory builds the string, wraps the connection and opens it, and disposes it if opening
 * fails.
 */
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace System.Data.SQLite
{
	/// <summary>
	/// An open connection to a project's SQLite file. Callers hand in either the file path of the
	/// project or a full connection string; the wrapped SQLiteConnection is reachable through
	/// <see cref="Connection"/>.
	/// </summary>
	public class SasSQLiteConnection : WrappedDbConnection<SQLiteConnection>
	{
		SasSQLiteConnection(SQLiteConnection connection) : base(connection)
		{
		}

		public static SasSQLiteConnection CreateAndOpen(string filePathOrConnectionString) => OpenOrDispose(new SasSQLiteConnection(new SQLiteConnection(ToConnectionString(filePathOrConnectionString))));

		public static async Task<SasSQLiteConnection> CreateAndOpenAsync(string filePathOrConnectionString, CancellationToken cancellationToken) => await OpenOrDisposeAsync(new SasSQLiteConnection(new SQLiteConnection(ToConnectionString(filePathOrConnectionString))), cancellationToken);

		static string ToConnectionString(string filePathOrConnectionString)
		{
			// An empty string is rejected like null.
			if (string.IsNullOrEmpty(filePathOrConnectionString)) throw new ArgumentNullException(nameof(filePathOrConnectionString));
			// Any text containing "Data Source", in any case, counts as a complete connection
			// string and is passed on unchanged. A bare path becomes the builder's DataSource.
			if (filePathOrConnectionString.IndexOf("Data Source", StringComparison.OrdinalIgnoreCase) >= 0) return filePathOrConnectionString;

			var builder = new SQLiteConnectionStringBuilder { DataSource = filePathOrConnectionString };
			return builder.ToString();
		}

		/// <summary>
		/// These hide the base members to return SQLite types. A caller holding a DbConnection
		/// reference reaches the base overrides instead, which forward to the same connection.
		/// </summary>
		public new SQLiteCommand CreateCommand() => Connection.CreateCommand();

		public new SQLiteTransaction BeginTransaction() => Connection.BeginTransaction();

		public new SQLiteTransaction BeginTransaction(IsolationLevel isolationLevel) => Connection.BeginTransaction(isolationLevel);

		/// <summary>
		/// A null wrapper converts to null rather than throwing.
		/// </summary>
		public static explicit operator SQLiteConnection(SasSQLiteConnection connection) => connection?.Connection;
	}
}
