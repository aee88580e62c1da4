using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;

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
		/// project goes through C3ToC5Converter (attachments and covers copied, their paths rewritten in a copy of the database).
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
				Persistence.C3ToC5Converter.ConvertToC5(DesktopProjectConfiguration, filePath, worker);
				return;
			}
			throw new NotSupportedException($"{FilePath}: a project of version {Version?.ToString() ?? "unknown"} cannot be converted here.");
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
