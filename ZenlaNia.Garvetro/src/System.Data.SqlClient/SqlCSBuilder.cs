using System.Data.Common;

namespace System.Data.SqlClient
{
	/// <summary>
	/// A SQL Server connection string of the product: the keys of SqlClient plus the project's
	/// <see cref="Schema"/>. A password shown to the user is replaced by a mask; such a string
	/// says so through <see cref="IsPasswordMasked"/>.
	/// </summary>
	public class SqlCSBuilder
	{
		public const string SchemaKey = "Schema";
		public const string PasswordMask = "********";

		readonly SqlConnectionStringBuilder _builder;

		public SqlCSBuilder(string connectionString)
		{
			var all = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
			if (all.TryGetValue(SchemaKey, out var schema))
			{
				Schema = schema as string;
				all.Remove(SchemaKey);
			}
			_builder = new SqlConnectionStringBuilder(all.ConnectionString);
		}

		public SqlCSBuilder(string connectionString, string schema)
			: this(connectionString)
		{
			Schema = schema;
		}

		public string Schema { get; set; }

		public string DataSource
		{
			get => _builder.DataSource;
			set => _builder.DataSource = value;
		}

		public string InitialCatalog
		{
			get => _builder.InitialCatalog;
			set => _builder.InitialCatalog = value;
		}

		public bool IntegratedSecurity
		{
			get => _builder.IntegratedSecurity;
			set => _builder.IntegratedSecurity = value;
		}

		public string UserID
		{
			get => _builder.UserID;
			set => _builder.UserID = value;
		}

		public string Password
		{
			get => _builder.Password;
			set => _builder.Password = value;
		}

		public bool MultipleActiveResultSets
		{
			get => _builder.MultipleActiveResultSets;
			set => _builder.MultipleActiveResultSets = value;
		}

		public bool IsPasswordMasked => _builder.Password == PasswordMask;

		/// <summary>
		/// A Windows domain account given as user (DOMAIN\user) under SQL Server authentication:
		/// the program logs on as that account and needs its password.
		/// </summary>
		public bool Impersonate => !IntegratedSecurity && !string.IsNullOrEmpty(UserID) && UserID.IndexOf('\\') > 0;

		/// <summary>
		/// Names the server, database and schema, independent of user and password.
		/// </summary>
		public string Identifier => string.IsNullOrEmpty(Schema)
			? $"{DataSource}|{InitialCatalog}"
			: $"{DataSource}|{InitialCatalog}|{Schema}";

		/// <summary>
		/// The string that SqlClient accepts: everything but the schema.
		/// </summary>
		public string ConnectionString => _builder.ConnectionString;

		public override string ToString() => ToString(_builder.PersistSecurityInfo, PasswordHandling.Plaintext);

		public string ToString(bool usePersistedSecurityInfo = false, PasswordHandling passwordHandling = PasswordHandling.Plaintext)
		{
			var builder = new SqlConnectionStringBuilder(_builder.ConnectionString);
			if (usePersistedSecurityInfo) builder.PersistSecurityInfo = true;
			else builder.Remove("Persist Security Info");

			switch (passwordHandling)
			{
				case PasswordHandling.ShowMinimal:
					if (!string.IsNullOrEmpty(builder.Password)) builder.Password = PasswordMask;
					break;

				case PasswordHandling.NoPassword:
					builder.Remove("Password");
					break;
			}

			var all = new DbConnectionStringBuilder { ConnectionString = builder.ConnectionString };
			if (!string.IsNullOrEmpty(Schema)) all[SchemaKey] = Schema;
			return all.ConnectionString;
		}
	}
}
