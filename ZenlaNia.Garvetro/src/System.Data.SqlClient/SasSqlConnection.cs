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
	public class SasSqlConnection : WrappedDbConnection<SqlConnection>
	{
		SasSqlConnection(SqlConnection connection) : base(connection)
		{
		}

		public static SasSqlConnection CreateAndOpen(string connectionString) => OpenOrDispose(new SasSqlConnection(new SqlConnection(ToConnectionString(connectionString))));

		public static async Task<SasSqlConnection> CreateAndOpenAsync(string connectionString, CancellationToken cancellationToken = default) => await OpenOrDisposeAsync(new SasSqlConnection(new SqlConnection(ToConnectionString(connectionString))), cancellationToken);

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

		public static explicit operator SqlConnection(SasSqlConnection connection) => connection?.Connection;
	}
}
