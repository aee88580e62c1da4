using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ZenlaNia.Garvetro.Shell.Backup
{
	/// <summary>
	/// The backup of a local project that is made when its window closes: the project file zipped into
	/// <c>&lt;folder&gt;\&lt;project&gt;\&lt;project&gt; &lt;yyyy-MM-dd HH-mm-ss&gt;.zip</c>, keeping the newest N of them.
	/// </summary>
	public partial class GarvetroBackup
	{
		const string TimeFormat = "yyyy-MM-dd HH-mm-ss";

		readonly string _projectName;
		readonly string _projectFilePath;

		internal GarvetroBackup(string projectName, string projectFilePath)
		{
			_projectName = projectName;
			_projectFilePath = projectFilePath;
		}

		/// <summary>The outcome of <see cref="Create"/>.</summary>
		public BackupWorkerErrorCodes Result { get; set; }

		/// <summary>The backup file written by the last <see cref="Create"/>.</summary>
		public string BackupFilePath { get; private set; }

		/// <summary>Writes the backup into <paramref name="folderPath"/> and deletes the project's oldest backups beyond <paramref name="numberOfGenerations"/>.</summary>
		public BackupWorkerErrorCodes Create(string folderPath, int numberOfGenerations)
		{
			Result = ValidateFolder(folderPath);
			if (Result != BackupWorkerErrorCodes.None) return Result;
			if (string.IsNullOrEmpty(_projectFilePath) || !File.Exists(_projectFilePath)) return Result = BackupWorkerErrorCodes.ProjectFileNotFound;

			var name = string.Concat(_projectName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
			var projectFolder = Directory.CreateDirectory(Path.Combine(folderPath, name));
			BackupFilePath = Path.Combine(projectFolder.FullName, name + " " + DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture) + ".zip");

			using (var file = new FileStream(BackupFilePath, FileMode.Create, FileAccess.Write))
			using (var zip = new ZipArchive(file, ZipArchiveMode.Create))
			using (var source = new FileStream(_projectFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (var target = zip.CreateEntry(Path.GetFileName(_projectFilePath)).Open())
			{
				source.CopyTo(target);
			}

			// The time in the names sorts them; the newest generations stay.
			var backups = projectFolder.GetFiles(name + " *.zip").OrderByDescending(file => file.Name, StringComparer.Ordinal).ToList();
			foreach (var old in backups.Skip(Math.Max(1, numberOfGenerations)))
				old.Delete();

			return Result = BackupWorkerErrorCodes.None;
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
