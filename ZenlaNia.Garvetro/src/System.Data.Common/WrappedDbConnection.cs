using System.Threading;
using System.Threading.Tasks;

namespace System.Data.Common
{
	/// <summary>
	/// A DbConnection that hands every call on to the provider's connection it wraps
	/// (<see cref="Connection"/>); the product's SQLite and SQL Server connections build on it.
	/// </summary>
	public abstract class WrappedDbConnection<TConnection> : DbConnection where TConnection : DbConnection
	{
		protected WrappedDbConnection(TConnection connection)
		{
			Connection = connection;
		}

		public TConnection Connection { get; }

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

		/// <summary>Opens <paramref name="connection"/> and returns it; one that does not open is disposed.</summary>
		protected static T OpenOrDispose<T>(T connection) where T : DbConnection
		{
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

		/// <summary>Opens <paramref name="connection"/> and returns it; one that does not open is disposed.</summary>
		protected static async Task<T> OpenOrDisposeAsync<T>(T connection, CancellationToken cancellationToken) where T : DbConnection
		{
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

		protected override void Dispose(bool disposing)
		{
			if (disposing) Connection.Dispose();
			base.Dispose(disposing);
		}
	}
}
