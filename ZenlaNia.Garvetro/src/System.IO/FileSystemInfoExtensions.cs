using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace System.IO
{
	/// <summary>The extension forms of the <see cref="Path2"/> checks that the engine's folder code calls.</summary>
	internal static class FileSystemInfoExtensions
	{
		/// <summary>The kind of drive the path is on.</summary>
		public static DriveType GetDriveType(this string path) => Path2.GetDriveType(path);

		/// <summary>
		/// True if a file can be created in the folder (the folder is created if missing). With
		/// <paramref name="setGarvetroFolderAttribute"/> the folder is also marked as a program
		/// folder (the system attribute, so the shell shows its customization).
		/// </summary>
		public static bool TryCreateFile(this DirectoryInfo folder, bool setGarvetroFolderAttribute = false)
		{
			if (!Path2.TryCreateFile(folder))
				return false;

			if (setGarvetroFolderAttribute)
			{
				try
				{
					folder.Refresh();
					folder.Attributes |= FileAttributes.System;
				}
				catch (Exception)
				{
					// the mark is cosmetic
				}
			}
			return true;
		}

		/// <summary>True if the file can be read; else false, or the exception if <paramref name="throwOnError"/>.</summary>
		public static bool TryRead(this FileInfo file, bool throwOnError)
		{
			if (Path2.TryRead(file, out var exception))
				return true;
			if (throwOnError)
				throw exception;
			return false;
		}

		/// <summary>Copies the file's content into <paramref name="destination"/>.</summary>
		public static async Task CopyToAsync(this FileInfo file, Stream destination, CancellationToken cancellationToken)
		{
			using (var source = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, useAsync: true))
			{
				await source.CopyToAsync(destination, 81920, cancellationToken).ConfigureAwait(false);
			}
		}
	
		/// <summary>Copies the file to <paramref name="destinationPath"/>; an existing file there is overwritten.</summary>
		public static async Task CopyToAsync(this FileInfo file, string destinationPath, CancellationToken cancellationToken = default)
		{
			using (var destination = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, useAsync: true))
			{
				await file.CopyToAsync(destination, cancellationToken).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// True if the identity has the rights on the folder by its access rules (a deny rule wins). Where the system has
		/// no access rules (not Windows), the folder is listed (read) or a file is created and deleted in it (write).
		/// </summary>
		public static bool CheckAccess(this DirectoryInfo folder, WindowsIdentity identity, FileSystemRights rights)
		{
			try
			{
				var rules = folder.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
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
				try
				{
					if ((rights & (FileSystemRights.Write | FileSystemRights.Modify | FileSystemRights.WriteData | FileSystemRights.AppendData)) == 0)
					{
						folder.EnumerateFileSystemInfos().FirstOrDefault();
						return true;
					}
					var probe = Path.Combine(folder.FullName, Path.GetRandomFileName());
					using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose)) { }
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>The path without surrounding blanks and quotes and without a trailing separator (a root keeps its own).</summary>
		public static string TrimPath(this string path)
		{
			if (path == null) return null;
			path = path.Trim().Trim('"').Trim();
			var trimmed = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			return trimmed.Length == 0 || trimmed.EndsWith(":") ? path : trimmed;
		}
	}
}
