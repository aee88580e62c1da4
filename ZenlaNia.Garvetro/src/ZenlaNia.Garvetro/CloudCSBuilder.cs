using System.Data.Common;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// The connection string of a cloud project ("Key=...;Name=..."), as it is stored in the known projects:
	/// the project key names the project on the server, the name is the one it was created with.
	/// </summary>
	public class CloudCSBuilder : DbConnectionStringBuilder
	{
		/// <summary>What a cloud project's connection string must look like: it names the project's key.</summary>
		public static readonly Regex CloudProjectNameRegex = new Regex(@"(^|;)\s*Key\s*=\s*[^;\s][^;]*(;|$)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		public CloudCSBuilder()
		{
		}

		public CloudCSBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string Key
		{
			get => TryGetValue(nameof(Key), out var value) ? value as string : null;
			set => this[nameof(Key)] = value;
		}

		public string Name
		{
			get => TryGetValue(nameof(Name), out var value) ? value as string : null;
			set => this[nameof(Name)] = value;
		}
	}
}
