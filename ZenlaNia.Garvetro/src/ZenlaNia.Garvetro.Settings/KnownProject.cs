using System;
using System.Data.SqlClient;
using Newtonsoft.Json;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Settings
{
	/// <summary>
	/// A project in the user's list of projects to open: its type and connection string (a file path,
	/// a SQL Server connection string with schema, or a cloud project's "Key=...;Name=...").
	/// Two entries are equal when type and <see cref="ConnectionIdentifier"/> are.
	/// </summary>
	[Serializable]
	public class KnownProject : IEquatable<KnownProject>
	{
		/// <summary>The project files of the versions before 6 ("*.ct?6" are the current ones).</summary>
		public static readonly string[] LegacyFileExtensionSearchPattern = { "*.ct?3", "*.ct?4", "*.ct?5" };

		public KnownProject() { }

		public KnownProject(ProjectType projectType, string connectionString)
		{
			ProjectType = projectType;
			ConnectionString = connectionString;
		}

		public KnownProject(ProjectType projectType, ColorSchemeIdentifier colorSchemeIdentifier, string connectionString, string name) : this(projectType, connectionString)
		{
			ColorSchemeIdentifier = colorSchemeIdentifier;
			Name = name;
		}

		public KnownProject(Project project) : this(project.ProjectType, project.DesktopProjectConfiguration.ConnectionString)
		{
			Name = project.Name;
		}

		/// <summary>A cloud project of the account or of the local cache.</summary>
		public KnownProject(CloudProjectEntry entry) : this(ProjectType.DesktopCloud, entry.ColorSchemeIdentifier, new CloudCSBuilder { Key = entry.Key, Name = entry.Name }.ToString(), entry.Name) { }

		public ProjectType ProjectType { get; set; }

		public string ConnectionString { get; set; }

		public string Name { get; set; }

		public ColorSchemeIdentifier ColorSchemeIdentifier { get; set; }

		/// <summary>
		/// What tells the project apart, as <see cref="DesktopProjectConfiguration.ConnectionIdentifier"/>
		/// gives it: the file path, the SQL Server identifier (server, database, schema) or the cloud key.
		/// </summary>
		[JsonIgnore]
		public string ConnectionIdentifier
		{
			get
			{
				if (string.IsNullOrEmpty(ConnectionString)) return ConnectionString;

				switch (ProjectType)
				{
					case ProjectType.DesktopCloud:
						return new CloudCSBuilder(ConnectionString).Key;
					case ProjectType.DesktopSqlServer:
						return new SqlCSBuilder(ConnectionString).Identifier;
					default:
						return ConnectionString;
				}
			}
		}

		public bool Equals(KnownProject other) => other != null && other.ProjectType == ProjectType && string.Equals(other.ConnectionIdentifier, ConnectionIdentifier, StringComparison.OrdinalIgnoreCase);

		public override bool Equals(object obj) => Equals(obj as KnownProject);

		public override int GetHashCode() => ProjectType.GetHashCode() ^ (ConnectionIdentifier?.ToUpperInvariant().GetHashCode() ?? 0);

		public override string ToString() => Name ?? ConnectionIdentifier;
	}
}
