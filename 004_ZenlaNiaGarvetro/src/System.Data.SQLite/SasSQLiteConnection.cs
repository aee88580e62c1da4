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
	public class SasSQLiteConnection : DbConnection
	{
		SasSQLiteConnection(SQLiteConnection connection)
		{
			Connection = connection;
		}

		public SQLiteConnection Connection { get; }

		public static SasSQLiteConnection CreateAndOpen(string filePathOrConnectionString)
		{
			var connection = new SasSQLiteConnection(new SQLiteConnection(ToConnectionString(filePathOrConnectionString)));
			try
			{
				connection.Open();
			}
			catch
			{
				connection.Dispose();
				throw;
			}
			return connection;
		}

		public static async Task<SasSQLiteConnection> CreateAndOpenAsync(string filePathOrConnectionString, CancellationToken cancellationToken)
		{
			var connection = new SasSQLiteConnection(new SQLiteConnection(ToConnectionString(filePathOrConnectionString)));
			try
			{
				await connection.OpenAsync(cancellationToken);
			}
			catch
			{
				connection.Dispose();
				throw;
			}
			return connection;
		}

		static string ToConnectionString(string filePathOrConnectionString)
		{
			if (string.IsNullOrEmpty(filePathOrConnectionString)) throw new ArgumentNullException(nameof(filePathOrConnectionString));
			if (filePathOrConnectionString.IndexOf("Data Source", StringComparison.OrdinalIgnoreCase) >= 0) return filePathOrConnectionString;

			var builder = new SQLiteConnectionStringBuilder { DataSource = filePathOrConnectionString };
			return builder.ToString();
		}

		public new SQLiteCommand CreateCommand() => Connection.CreateCommand();

		public new SQLiteTransaction BeginTransaction() => Connection.BeginTransaction();

		public new SQLiteTransaction BeginTransaction(IsolationLevel isolationLevel) => Connection.BeginTransaction(isolationLevel);

		protected override DbCommand CreateDbCommand() => Connection.CreateCommand();

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Connection.BeginTransaction(isolationLevel);

		public override string ConnectionString
		{
			get => Connection.ConnectionString;
			set => Connection.ConnectionString = value;
		}

		public override string Database => Connection.Database;

		public override string DataSource => Connection.DataSource;

		public override string ServerVersion => Connection.ServerVersion;

		public override ConnectionState State => Connection.State;

		public override void ChangeDatabase(string databaseName) => Connection.ChangeDatabase(databaseName);

		public override void Close() => Connection.Close();

		public override void Open() => Connection.Open();

		public override Task OpenAsync(CancellationToken cancellationToken) => Connection.OpenAsync(cancellationToken);

		public override void EnlistTransaction(Transactions.Transaction transaction) => Connection.EnlistTransaction(transaction);

		protected override void Dispose(bool disposing)
		{
			if (disposing) Connection.Dispose();
			base.Dispose(disposing);
		}

		public static explicit operator SQLiteConnection(SasSQLiteConnection connection) => connection?.Connection;
	}
}
