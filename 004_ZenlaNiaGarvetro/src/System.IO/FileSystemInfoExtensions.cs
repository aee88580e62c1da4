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
	}
}
