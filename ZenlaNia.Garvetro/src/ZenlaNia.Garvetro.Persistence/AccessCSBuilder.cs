using System.Data.OleDb;

namespace ZenlaNia.Garvetro.Persistence
{
	/// <summary>The connection string of a Garvetro 2 project, an Access (Jet) database file.</summary>
	internal static class AccessCSBuilder
	{
		public static string Build(string filePath)
		{
			var builder = new OleDbConnectionStringBuilder { Provider = "Microsoft.Jet.OLEDB.4.0", DataSource = filePath };
			return builder.ConnectionString;
		}
	}
}
