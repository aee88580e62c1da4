using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace System.IO
{
	/// <summary>File and folder helpers of the product.</summary>
	public static class Path2
	{
		#region Unique names

		/// <summary>
		/// The full path of <paramref name="fileName"/> in <paramref name="folder"/> such that no file or folder of that
		/// path exists: the name itself if free, else the name with " (2)", " (3)", ... before its extension.
		/// <paramref name="counterFormat"/> is the suffix with {0} for the number (default " ({0})").
		/// </summary>
		public static string GetUniqueFilePath(DirectoryInfo folder, string fileName, string counterFormat = null)
		{
			if (folder == null) throw new ArgumentNullException(nameof(folder));
			if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException(nameof(fileName));

			fileName = Path.GetFileName(fileName);
			var path = Path.Combine(folder.FullName, fileName);
			if (!Exists(path)) return path;

			var extension = Path.GetExtension(fileName);
			var name = Path.GetFileNameWithoutExtension(fileName);
			counterFormat = string.IsNullOrEmpty(counterFormat) ? " ({0})" : counterFormat;
			for (int i = 2; ; i++)
			{
				path = Path.Combine(folder.FullName, name + string.Format(counterFormat, i) + extension);
				if (!Exists(path)) return path;
			}
		}

		/// <summary>Creates an empty file under a unique name (see <see cref="GetUniqueFilePath"/>) and returns its full path, so the name is taken.</summary>
		public static string CreateUniqueFile(DirectoryInfo folder, string fileName)
		{
			if (!folder.Exists) folder.Create();
			while (true)
			{
				var path = GetUniqueFilePath(folder, fileName);
				try
				{
					using (new FileStream(path, FileMode.CreateNew, FileAccess.Write)) { }
					return path;
				}
				catch (IOException) when (Exists(path))
				{
					// Another process took the name in the meantime.
				}
			}
		}

		static bool Exists(string path) => File.Exists(path) || Directory.Exists(path);

		/// <summary>Removes the characters that a file name may not hold and the dots and spaces that Windows drops at its end.</summary>
		public static string GetValidFileName(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) return fileName;
			var result = new string(fileName.Where(c => Array.IndexOf(StringUtility.InvalidFileNameChars, c) < 0).ToArray());
			return result.Trim().TrimEnd('.', ' ');
		}

		/// <summary>Creates a new, empty folder under the temp folder and returns its path.</summary>
		public static string GetTemporaryDirectory()
		{
			var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			while (Exists(path))
				path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(path);
			return path;
		}

		#endregion

		#region Tests

		/// <summary>True if a file can be created (and is deleted again) in the folder; the folder is created first if missing and <paramref name="createDirectory"/> is true.</summary>
		public static bool TryCreateFile(DirectoryInfo folder, bool createDirectory = true)
		{
			try
			{
				folder.Refresh();
				if (!folder.Exists)
				{
					if (!createDirectory) return false;
					folder.Create();
				}
				var path = Path.Combine(folder.FullName, Path.GetRandomFileName());
				using (new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose)) { }
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>True if the file can be opened for reading while others may only read it (no other process writes to it); else the exception.</summary>
		public static bool TryRead(FileInfo file, out Exception exception)
		{
			try
			{
				using (file.Open(FileMode.Open, FileAccess.Read, FileShare.Read)) { }
				exception = null;
				return true;
			}
			catch (Exception e)
			{
				exception = e;
				return false;
			}
		}

		/// <summary>True if the folder of <paramref name="file"/> is <paramref name="folderPath"/> or one of its subfolders.</summary>
		public static bool IsBelowFolder(FileInfo file, string folderPath)
		{
			if (file == null || string.IsNullOrEmpty(folderPath)) return false;
			var folder = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			var directory = file.DirectoryName?.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (directory == null) return false;
			return directory.Equals(folder, StringComparison.OrdinalIgnoreCase)
				|| directory.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
				|| directory.StartsWith(folder + Path.AltDirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The kind of drive that the path is on; UNC paths are network paths; Unknown where it can't be told.</summary>
		public static DriveType GetDriveType(string path)
		{
			if (string.IsNullOrEmpty(path)) return DriveType.Unknown;
			if (path.StartsWith(@"\\") || path.StartsWith("//")) return DriveType.Network;
			try
			{
				var root = Path.GetPathRoot(Path.GetFullPath(path));
				if (string.IsNullOrEmpty(root)) return DriveType.Unknown;
				return new DriveInfo(root).DriveType;
			}
			catch (Exception)
			{
				return DriveType.Unknown;
			}
		}

		/// <summary>
		/// True if the identity has the rights on the file by its access rules (a deny rule wins). Where the system has no
		/// access rules (not Windows), the file is opened with the access the rights ask for.
		/// </summary>
		public static bool CheckAccess(FileInfo file, WindowsIdentity identity, FileSystemRights rights)
		{
			try
			{
				var rules = file.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
				var sids = new HashSet<IdentityReference>(identity.Groups ?? Enumerable.Empty<IdentityReference>()) { identity.User };
				FileSystemRights allowed = 0, denied = 0;
				foreach (FileSystemAccessRule rule in rules)
				{
					if (!sids.Contains(rule.IdentityReference)) continue;
					if (rule.AccessControlType == AccessControlType.Deny) denied |= rule.FileSystemRights;
					else allowed |= rule.FileSystemRights;
				}
				return (denied & rights) == 0 && (allowed & rights) == rights;
			}
			catch (Exception e) when (e is PlatformNotSupportedException || e is NotImplementedException || e is NotSupportedException)
			{
				var access = (rights & (FileSystemRights.Write | FileSystemRights.Modify | FileSystemRights.WriteData | FileSystemRights.AppendData)) != 0 ? FileAccess.ReadWrite : FileAccess.Read;
				try
				{
					using (file.Open(FileMode.Open, access, FileShare.ReadWrite)) { }
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>Whether the folder lies in a folder that a file-sync client (Dropbox, OneDrive, Google Drive) keeps.</summary>
		public static SyncFolderType GetSyncFolderType(DirectoryInfo folder)
		{
			for (var current = folder; current != null; current = current.Parent)
			{
				try
				{
					if (File.Exists(Path.Combine(current.FullName, ".dropbox")) || Directory.Exists(Path.Combine(current.FullName, ".dropbox.cache")))
						return SyncFolderType.DropBox;
					if (File.Exists(Path.Combine(current.FullName, "desktop.ini")) && current.Name.StartsWith("Google Drive", StringComparison.OrdinalIgnoreCase))
						return SyncFolderType.GoogleDrive;
				}
				catch (Exception)
				{
					break;
				}
			}
			foreach (var variable in new[] { "OneDrive", "OneDriveConsumer", "OneDriveCommercial" })
			{
				var oneDrive = System.Environment.GetEnvironmentVariable(variable);
				if (!string.IsNullOrEmpty(oneDrive) && IsBelowFolder(new FileInfo(Path.Combine(folder.FullName, "x")), oneDrive))
					return SyncFolderType.OneDrive;
			}
			return SyncFolderType.Nothing;
		}

		#endregion

		#region Files and folders

		/// <summary>The files of the folder that match the pattern (all for an empty pattern); folders that can't be read are left out.</summary>
		public static FileInfo[] GetFilesSafe(DirectoryInfo folder, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
		{
			if (string.IsNullOrEmpty(searchPattern)) searchPattern = "*";
			var result = new List<FileInfo>();
			if (folder == null || !folder.Exists) return result.ToArray();
			try
			{
				result.AddRange(folder.GetFiles(searchPattern, SearchOption.TopDirectoryOnly));
			}
			catch (Exception e) when (e is UnauthorizedAccessException || e is IOException || e is System.Security.SecurityException)
			{
				return result.ToArray();
			}
			if (searchOption == SearchOption.AllDirectories)
			{
				DirectoryInfo[] subfolders;
				try { subfolders = folder.GetDirectories(); }
				catch (Exception e) when (e is UnauthorizedAccessException || e is IOException || e is System.Security.SecurityException) { subfolders = new DirectoryInfo[0]; }
				foreach (var subfolder in subfolders)
					result.AddRange(GetFilesSafe(subfolder, searchPattern, SearchOption.AllDirectories));
			}
			return result.ToArray();
		}

		/// <summary>Copies the files and subfolders of <paramref name="source"/> into <paramref name="destination"/> (created if missing); stops when the worker is asked to cancel. A file whose name is taken gets a unique name.</summary>
		public static void CopyTo(DirectoryInfo source, DirectoryInfo destination, BackgroundWorker backgroundWorker)
		{
			CopyTo(source, destination, () => backgroundWorker?.CancellationPending == true, null);
		}

		/// <summary>Copies the files and subfolders of <paramref name="source"/> into <paramref name="destination"/> (created if missing), reporting the share of files copied and the file name.</summary>
		public static void CopyTo(DirectoryInfo source, DirectoryInfo destination, IProgress<PercentageAndTextProgressInfo> progress, CancellationToken cancellationToken)
		{
			int total = progress == null ? 0 : GetFilesSafe(source, "*", SearchOption.AllDirectories).Length;
			int copied = 0;
			CopyTo(source, destination, () => { cancellationToken.ThrowIfCancellationRequested(); return false; }, file =>
			{
				copied++;
				if (total > 0) progress.Report(new PercentageAndTextProgressInfo { Percentage = Math.Min(100, copied * 100 / total), Text = file.Name });
			});
		}

		static bool CopyTo(DirectoryInfo source, DirectoryInfo destination, Func<bool> cancel, Action<FileInfo> fileCopied)
		{
			if (!destination.Exists) destination.Create();
			foreach (var file in source.GetFiles())
			{
				if (cancel()) return false;
				var target = Path.Combine(destination.FullName, file.Name);
				if (Exists(target)) target = GetUniqueFilePath(destination, file.Name);
				file.CopyTo(target);
				fileCopied?.Invoke(file);
			}
			foreach (var folder in source.GetDirectories())
			{
				if (cancel()) return false;
				if (!CopyTo(folder, new DirectoryInfo(Path.Combine(destination.FullName, folder.Name)), cancel, fileCopied)) return false;
			}
			return true;
		}

		#endregion
	}

	/// <summary>The file-sync clients that <see cref="Path2.GetSyncFolderType"/> recognizes.</summary>
	public enum SyncFolderType
	{
		Nothing,
		DropBox,
		OneDrive,
		GoogleDrive
	}
}
