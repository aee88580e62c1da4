using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace System.Data.SqlClient
{
	/// <summary>
	/// An open connection to a SQL Server database, made from a product connection string; the
	/// wrapped SqlConnection is reachable through
	/// <see cref="Connection"/>.
	/// </summary>
	public class SasSqlConnection : DbConnection
	{
		SasSqlConnection(SqlConnection connection)
		{
			Connection = connection;
		}

		public SqlConnection Connection { get; }

		public static SasSqlConnection CreateAndOpen(string connectionString)
		{
			var connection = new SasSqlConnection(new SqlConnection(ToConnectionString(connectionString)));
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

		public static async Task<SasSqlConnection> CreateAndOpenAsync(string connectionString, CancellationToken cancellationToken = default)
		{
			var connection = new SasSqlConnection(new SqlConnection(ToConnectionString(connectionString)));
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

		/// <summary>
		/// The product's connection strings may carry the project's schema, which SqlClient does
		/// not know; it is left out here.
		/// </summary>
		static string ToConnectionString(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString)) throw new ArgumentNullException(nameof(connectionString));
			return new SqlCSBuilder(connectionString).ConnectionString;
		}

		public new SqlCommand CreateCommand() => Connection.CreateCommand();

		public new SqlTransaction BeginTransaction() => Connection.BeginTransaction();

		public new SqlTransaction BeginTransaction(IsolationLevel isolationLevel) => Connection.BeginTransaction(isolationLevel);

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

		public static explicit operator SqlConnection(SasSqlConnection connection) => connection?.Connection;
	}
}
