using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Persistence;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// What a local project file is before it is opened: whether it exists and can be read, the
	/// database version and service release it was written with (and so which conversion it
	/// needs), and whether it may be written.
	/// </summary>
	public class SQLiteProjectInfo
	{
		internal SQLiteProjectInfo(DesktopProjectConfiguration configuration)
		{
			DesktopProjectConfiguration = configuration;
		}

		#region Properties

		public DesktopProjectConfiguration DesktopProjectConfiguration { get; internal set; }

		public string FilePath { get; private set; }

		public bool FileExists => !string.IsNullOrEmpty(FilePath) && File.Exists(FilePath);

		public bool Success { get; private set; }

		internal string ErrorMessage { get; set; }

		public SQLiteErrorCode SQLiteErrorCode { get; private set; }

		/// <summary>A path of the classic Mac form (folders separated by colons), which no file system here opens.</summary>
		public bool HasInvalidMacFilePath { get; private set; }

		/// <summary>Null while the version is unknown (the file could not be read).</summary>
		public bool? IsNewerThanSupportedVersion { get; private set; }

		public Version Version { get; private set; }

		public int ServiceRelease { get; private set; }

		/// <summary>Version 2 projects are Access (Jet) files; a SQLite file never needs this.</summary>
		public bool? NeedsConversionToLastC2Version { get; private set; }

		/// <summary>A Jet file opened by several users; a SQLite file never is.</summary>
		public bool? IsJetMultiUser { get; private set; }

		public bool NeedsConversionToLastC3Version { get; private set; }

		public bool NeedsConversionFromC3ToC5 { get; private set; }

		public bool NeedsConversionFromC4ToC5 { get; private set; }

		public bool NeedsConversionFromC5ToC6 { get; private set; }

		public bool NeedsConversionToCurrentC6Version { get; private set; }

		#endregion

		#region Methods

		public Task InitializeAsync(string connectionString, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			Reset(connectionString);
			return Task.CompletedTask;
		}

		/// <summary>Reads the file (again), e.g. after it was converted or moved to <paramref name="filePath"/>.</summary>
		public void Reset(string filePath)
		{
			FilePath = ToFilePath(filePath);
			Success = false;
			ErrorMessage = null;
			SQLiteErrorCode = SQLiteErrorCode.Ok;
			Version = null;
			ServiceRelease = 0;
			IsNewerThanSupportedVersion = null;
			NeedsConversionToLastC2Version = null;
			IsJetMultiUser = null;
			NeedsConversionToLastC3Version = NeedsConversionFromC3ToC5 = NeedsConversionFromC4ToC5 = NeedsConversionFromC5ToC6 = NeedsConversionToCurrentC6Version = false;

			HasInvalidMacFilePath = !Path.IsPathRooted(FilePath) && FilePath.IndexOf(':') > 0;
			if (HasInvalidMacFilePath) return;

			// No SQLite call is made: the code stays Ok, so DesktopProjectConfiguration.ErrorMessage gives this message.
			if (!FileExists)
			{
				ErrorMessage = string.Format(ZenlaNia.Resources.Strings.FileNotFound, FilePath);
				return;
			}

			try
			{
				using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = FilePath, ReadOnly = true }.ToString()))
				{
					connection.Open();
					using (var command = connection.CreateCommand())
					{
						command.CommandText = "SELECT Version, ServiceRelease FROM DBVersion";
						using (var reader = command.ExecuteReader())
						{
							if (reader.Read())
							{
								Version = new Version(Convert.ToString(reader.GetValue(0)));
								ServiceRelease = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1));
							}
						}
					}
				}
			}
			catch (SQLiteException ex)
			{
				Telemetry.TrackException(ex, SeverityLevel.Warning);
				SQLiteErrorCode = ex.ResultCode;
				ErrorMessage = ex.Message;
				return;
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
			{
				Telemetry.TrackException(ex, SeverityLevel.Warning);
				SQLiteErrorCode = SQLiteErrorCode.NotADb;
				ErrorMessage = ex.Message;
				return;
			}

			if (Version == null)
			{
				SQLiteErrorCode = SQLiteErrorCode.NotADb;
				ErrorMessage = ZenlaNia.Resources.Strings.CannotOpenGarvetroProjectFile;
				return;
			}

			NeedsConversionToLastC2Version = false;
			IsJetMultiUser = false;
			var current = GarvetroEngine.DBVersion;
			IsNewerThanSupportedVersion = Version.Major > current.Major
				|| (Version.Major == current.Major && (Version > current || (Version == current && ServiceRelease > GarvetroEngine.SQLiteServiceRelease)));
			NeedsConversionFromC3ToC5 = Version.Major == 3;
			NeedsConversionFromC4ToC5 = Version.Major == 4;
			NeedsConversionFromC5ToC6 = Version.Major == 5;
			NeedsConversionToCurrentC6Version = Version.Major == current.Major && IsNewerThanSupportedVersion == false
				&& (Version < current || ServiceRelease < GarvetroEngine.SQLiteServiceRelease);
			NeedsConversionToLastC3Version = Version.Major < 3;

			Success = true;
			EvaluatePermission();
		}

		/// <summary>
		/// Converts this project of an earlier version into a new project file at <paramref name="filePath"/> (in the folder that
		/// ProjectCollection.CreateProjectFolders made for it), reporting progress to <paramref name="worker"/>. A Garvetro 3
		/// project goes through C3ToC5Converter (attachments and covers copied, their paths rewritten in a copy of the database),
		/// then <see cref="ConvertToCurrentSchema"/> (the current schema and DBVersion).
		/// A Garvetro 2 project (Access) needs Windows' Jet and AccessToSQLiteConverter, which is not in this build; no other
		/// version has a converter here: those are refused.
		/// </summary>
		public void ConvertToCurrentVersion(GarvetroEngine engine, string filePath, BackgroundWorker worker)
		{
			if (NeedsConversionFromC3ToC5)
			{
				// The converter takes a target folder whose attachments folder is empty; ProjectCollection.CreateProjectFolders
				// made an empty Covers folder in it, which the converter's version did not know.
				var covers = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(filePath), "Garvetro Attachments", "Covers"));
				if (covers.Exists && covers.GetFileSystemInfos().Length == 0) covers.Delete();
				var legacyFilesUri = new Uri(Path.Combine(Path.GetDirectoryName(FilePath), "GarvetroFiles") + Path.DirectorySeparatorChar);
				Persistence.C3ToC5Converter.ConvertToC5(DesktopProjectConfiguration, filePath, worker);
				// A cancelled conversion removed the target folder.
				if (!File.Exists(filePath)) return;
				ConvertToCurrentSchema(filePath, legacyFilesUri);
				Reset(filePath);
				return;
			}
			throw new NotSupportedException($"{FilePath}: a project of version {Version?.ToString() ?? "unknown"} cannot be converted here.");
		}

		// The columns of the earlier schema that the current one holds under another name: the formatted texts' RTF, and an
		// entity link's linking (active) and linked (passive) end as its source and target.
		static readonly Dictionary<string, string> RenamedColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			["AbstractRTF"] = "AbstractFormatted", ["EvaluationRTF"] = "EvaluationFormatted", ["TableOfContentsRTF"] = "TableOfContentsFormatted", ["TextRTF"] = "TextFormatted",
			["ActiveEntityName"] = "SourceType", ["ActiveEntityID"] = "SourceID", ["ActiveEntityPages"] = "SourceData",
			["PassiveEntityName"] = "TargetType", ["PassiveEntityID"] = "TargetID", ["PassiveEntityPages"] = "TargetData"
		};

		/// <summary>
		/// Brings a project file of the earlier SQLite schema (AccessToSQLiteConverter's) to the current one (CreateSQLiteProject):
		/// a new file of the current schema takes the rows of each table that both hold, in the columns of the same name (ids as
		/// GUIDs, an empty value of a NOT NULL column as its default; PageRange from StartPage and EndPage; a renamed column from its
		/// earlier name in <see cref="RenamedColumns"/>), and replaces the file. A relative file address, relative to
		/// the project file before, becomes relative to the attachments folder; one into the old project's files
		/// (<paramref name="legacyFilesUri"/>) points at their copy there (a bare name for an attached file). A location with an
		/// address is an electronic one. A reference's cover moves into the attachments folder's Covers folder.
		/// </summary>
		static void ConvertToCurrentSchema(string filePath, Uri legacyFilesUri)
		{
			var temp = filePath + ".tmp";
			SQLiteConnection.CreateFile(temp);
			try
			{
				using (var source = SasSQLiteConnection.CreateAndOpen(filePath))
				using (var target = SasSQLiteConnection.CreateAndOpen(temp))
				using (var transaction = target.BeginTransaction())
				using (var command = target.CreateCommand())
				{
					command.CommandText = new Persistence.SqlScripts.SQLite.CreateSQLiteProject().TransformText();
					command.ExecuteNonQuery();
					foreach (var table in Read(target, "SELECT name FROM sqlite_master WHERE type = 'table' AND name <> 'DBVersion'").Select(row => (string)row[0]))
					{
						// PRAGMA table_info: name, type, notnull and default value of each column.
						var sourceColumns = new HashSet<string>(Read(source, $"PRAGMA table_info([{table}])").Select(row => (string)row[1]), StringComparer.OrdinalIgnoreCase);
						sourceColumns.UnionWith(sourceColumns.Where(RenamedColumns.ContainsKey).Select(name => RenamedColumns[name]).ToList());
						// The earlier schema kept a page range as StartPage and EndPage: PageRange takes "start-end", or the start alone.
						var pages = sourceColumns.Contains("StartPage") && sourceColumns.Add("PageRange");
						var columns = Read(target, $"PRAGMA table_info([{table}])").Where(row => sourceColumns.Contains((string)row[1])).ToList();
						if (columns.Count == 0) continue;

						command.Parameters.Clear();
						var parameters = columns.Select((column, i) => command.AddParameterWithValue("@p" + i)).ToArray();
						command.CommandText = $"INSERT INTO [{table}] ([{string.Join("], [", columns.Select(column => column[1]))}]) VALUES ("
							+ string.Join(", ", columns.Select((column, i) => Convert.ToInt32(column[3]) != 0 && column[4] is string value ? $"COALESCE(@p{i}, {value})" : "@p" + i)) + ")";
						using (var select = source.CreateCommand())
						{
							select.CommandText = $"SELECT {string.Join(", ", columns.Select(column => pages && "PageRange".Equals(column[1]) ? "NULLIF(IFNULL(StartPage, '') || IFNULL('-' || NULLIF(EndPage, ''), ''), '')" : $"[{RenamedColumns.FirstOrDefault(pair => pair.Value.Equals(column[1])).Key ?? column[1]}]"))} FROM [{table}]";
							using (var reader = select.ExecuteReader())
								while (reader.Read())
								{
									for (var i = 0; i < columns.Count; i++)
									{
										var value = reader.GetValue(i);
										parameters[i].Value = "GUID".Equals(columns[i][2]) && value is string text && Guid.TryParse(text, out var id) ? id : value;
									}
									command.ExecuteNonQuery();
								}
						}
					}

					var projectUri = new Uri(filePath);
					var attachmentsUri = new Uri(Path.Combine(Path.GetDirectoryName(filePath), "Garvetro Attachments", "dummy.tmp"));
					// The addresses that C3ToC5Converter made relative to the project file.
					foreach (var table in new[] { "Location WHERE LocationType = 2", "KnowledgeItem WHERE KnowledgeItemType = 1" })
					{
						var rows = Read(target, $"SELECT ID, Address FROM {table} AND AddressInfo = 4 AND Address IS NOT NULL");
						command.Parameters.Clear();
						command.CommandText = $"UPDATE {table.Split(' ')[0]} SET Address = @Address WHERE ID = @ID";
						var idParameter = command.AddParameterWithValue("@ID");
						var addressParameter = command.AddParameterWithValue("@Address");
						foreach (var row in rows)
						{
							idParameter.Value = row[0];
							var address = new Uri(projectUri, (string)row[1]);
							addressParameter.Value = UriUtility.UnescapeDataString((legacyFilesUri.IsBaseOf(address) ? legacyFilesUri : attachmentsUri).MakeRelativeUri(address).ToString());
							command.ExecuteNonQuery();
						}
					}
					command.Parameters.Clear();
					command.CommandText = "UPDATE Location SET LocationType = CASE WHEN IFNULL(Address, '') = '' THEN @Library ELSE @ElectronicAddress END";
					command.AddParameterWithValue("@Library", (int)LocationType.Library);
					command.AddParameterWithValue("@ElectronicAddress", (int)LocationType.ElectronicAddress);
					command.ExecuteNonQuery();
					transaction.Commit();

					// C3ToC5Converter copied the covers into the attachments folder; a reference's cover is found in its Covers folder.
					// A cover in a subfolder (a relative path) stays there, as a relative path is found from the attachments folder.
					var attachments = Path.Combine(Path.GetDirectoryName(filePath), "Garvetro Attachments");
					Directory.CreateDirectory(Path.Combine(attachments, "Covers"));
					foreach (var cover in Read(target, "SELECT DISTINCT CoverPath FROM Reference WHERE IFNULL(CoverPath, '') <> ''").Select(row => (string)row[0]))
						if (cover.IndexOfAny(new[] { '/', '\\' }) < 0 && File.Exists(Path.Combine(attachments, cover))) File.Move(Path.Combine(attachments, cover), Path.Combine(attachments, "Covers", cover));
				}
			}
			catch
			{
				SQLiteConnection.ClearAllPools();
				File.Delete(temp);
				throw;
			}
			SQLiteConnection.ClearAllPools();
			File.Delete(filePath);
			File.Move(temp, filePath);
		}

		static List<object[]> Read(SasSQLiteConnection connection, string sql)
		{
			var rows = new List<object[]>();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				using (var reader = command.ExecuteReader())
					while (reader.Read())
					{
						var row = new object[reader.FieldCount];
						reader.GetValues(row);
						rows.Add(row);
					}
			}
			return rows;
		}

		/// <summary>A file that is read-only, or in a folder that cannot be written, is opened for reading.</summary>
		void EvaluatePermission()
		{
			var permissions = DesktopProjectConfiguration?.Permissions;
			if (permissions == null) return;

			var writable = !new FileInfo(FilePath).IsReadOnly;
			if (writable)
			{
				try
				{
					using (new FileStream(FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite)) { }
				}
				catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
				{
					writable = false;
				}
			}
			permissions.DbPermission = writable ? ProjectDbPermission.Write : ProjectDbPermission.Read;
			// A local project file needs no server licence.
			permissions.LicensePermission = LicensePermission.Write;
		}

		/// <summary>The cached copy of a cloud project is opened for reading while the cloud cannot be reached.</summary>
		internal void SetOfflinePermission()
		{
			if (DesktopProjectConfiguration?.Permissions != null)
				DesktopProjectConfiguration.Permissions.DbPermission = ProjectDbPermission.Read;
		}

		static string ToFilePath(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString)) return connectionString;
			if (connectionString.IndexOf("Data Source", StringComparison.OrdinalIgnoreCase) < 0) return connectionString;
			return new SQLiteConnectionStringBuilder(connectionString).DataSource;
		}

		public override string ToString() => FilePath;

		#endregion
	}

	/// <summary>Full-text search state of a local project.</summary>
	public class SQLiteFullTextInfo
	{
	}
}
