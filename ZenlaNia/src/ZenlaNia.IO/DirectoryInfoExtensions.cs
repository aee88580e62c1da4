using System.IO;

namespace ZenlaNia.IO
{
	public static class DirectoryInfoExtensions
	{
		/// <summary>
		/// Copies the folder's files and subfolders, with their whole content, into the folder <paramref name="destinationPath"/>
		/// (created if missing); files already there are overwritten.
		/// </summary>
		public static void CopyTo(this DirectoryInfo source, string destinationPath)
		{
			Directory.CreateDirectory(destinationPath);
			foreach (var file in source.GetFiles())
			{
				file.CopyTo(Path.Combine(destinationPath, file.Name), true);
			}
			foreach (var directory in source.GetDirectories())
			{
				directory.CopyTo(Path.Combine(destinationPath, directory.Name));
			}
		}
	}
}
