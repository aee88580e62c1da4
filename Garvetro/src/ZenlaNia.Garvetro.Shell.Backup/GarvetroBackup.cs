using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ZenlaNia.Garvetro.Shell.Backup
{
	/// <summary>
	/// The backup of a local project that is made when its window closes, by the backup worker that ships beside the program
	/// (ZenlaNia.Garvetro.BackupWorker.exe): the project file zipped into
	/// <c>&lt;folder&gt;\&lt;project file's name&gt;\&lt;project file's name&gt; &lt;yyyy-MM-dd HH-mm-ss&gt;.zip</c>, keeping the newest N of them.
	/// </summary>
	public partial class GarvetroBackup
	{
		internal const string BackupWorkerFileName = "ZenlaNia.Garvetro.BackupWorker.exe";

		readonly string _projectFilePath;

		/// <summary>The backup of a local project: its database file.</summary>
		public GarvetroBackup(Project project)
			: this(project.PersistenceManager.DatabaseType == System.Data.DatabaseType.Sqlite ? project.PersistenceManager.ConnectionString : null)
		{
		}

		internal GarvetroBackup(string projectFilePath)
		{
			_projectFilePath = projectFilePath;
		}

		/// <summary>The outcome of <see cref="Create"/>.</summary>
		public BackupWorkerErrorCodes Result { get; set; }

		/// <summary>
		/// Has the backup worker write the backup into <paramref name="folderPath"/> and delete the project's oldest backups beyond
		/// <paramref name="numberOfGenerations"/>; waits for it and maps its exit code (the worker's error code) onto the Shell's.
		/// </summary>
		public BackupWorkerErrorCodes Create(string folderPath, int numberOfGenerations)
		{
			Result = ValidateFolder(folderPath);
			if (Result != BackupWorkerErrorCodes.None) return Result;

			var worker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BackupWorkerFileName);
			var arguments = string.Join(" ", new[] { _projectFilePath ?? string.Empty, folderPath, Math.Max(1, numberOfGenerations).ToString(CultureInfo.InvariantCulture) }.Select(argument => "\"" + (argument.EndsWith("\\") ? argument + "\\" : argument) + "\""));
			// Under Mono an .exe is started through the runtime that runs this program.
			var startInfo = Type.GetType("Mono.Runtime") != null
				? new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "\"" + worker + "\" " + arguments)
				: new ProcessStartInfo(worker, arguments);
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;
			using (var process = Process.Start(startInfo))
			{
				process.WaitForExit();
				switch (process.ExitCode)
				{
					case 0: // NoError
						return Result = BackupWorkerErrorCodes.None;
					case 1: // InvalidBackupFolderPath
						return Result = BackupWorkerErrorCodes.InvalidPath;
					case 2: // ProjectFileNotFound
						return Result = BackupWorkerErrorCodes.ProjectFileNotFound;
					case 3: // CannotCreateBackupFolder
						return Result = BackupWorkerErrorCodes.FolderNotExists;
					case 5: // CannotCreateBackupFile
						return Result = BackupWorkerErrorCodes.NoWritePermission;
					default: // CannotCreateBackup (the project file could not be read), WorkerAborted, UnknownError, wrong arguments
						return Result = BackupWorkerErrorCodes.Unknown;
				}
			}
		}

		/// <summary>
		/// Whether backups can be written into the folder: a path that can't be one gives InvalidPath, a folder that doesn't exist
		/// and can't be created FolderNotExists, one that takes no files NoWritePermission.
		/// </summary>
		public static BackupWorkerErrorCodes ValidateFolder(string folderPath)
		{
			if (string.IsNullOrWhiteSpace(folderPath) || folderPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return BackupWorkerErrorCodes.InvalidPath;
			try
			{
				if (!Path.IsPathRooted(folderPath)) return BackupWorkerErrorCodes.InvalidPath;
				Path.GetFullPath(folderPath);
			}
			catch (Exception e) when (e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
			{
				return BackupWorkerErrorCodes.InvalidPath;
			}

			try
			{
				Directory.CreateDirectory(folderPath);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return BackupWorkerErrorCodes.FolderNotExists;
			}

			var probe = Path.Combine(folderPath, Guid.NewGuid().ToString("N") + ".tmp");
			try
			{
				File.WriteAllBytes(probe, new byte[0]);
				File.Delete(probe);
				return BackupWorkerErrorCodes.None;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return BackupWorkerErrorCodes.NoWritePermission;
			}
		}
	}
}
