using System.IO;
using Xunit;

namespace Garvetro.Tests.General
{
	// Backups, repaired projects, attachments and recycled files rely on Path2 never handing out a taken name.
	public class Path2Tests
	{
		[Fact]
		public void UniqueFilePathSkipsTakenFilesAndFolders()
		{
			var folder = new DirectoryInfo(Path2.GetTemporaryDirectory());
			try
			{
				var first = Path2.CreateUniqueFile(folder, "Project 2026-01-01.zip");
				var second = Path2.CreateUniqueFile(folder, "Project 2026-01-01.zip");
				// A folder, not a file, holds the "(3)" name, so the search must skip directories
				// as well.
				Directory.CreateDirectory(Path.Combine(folder.FullName, "Project 2026-01-01 (3).zip"));

				Assert.Equal(Path.Combine(folder.FullName, "Project 2026-01-01.zip"), first);
				Assert.Equal(Path.Combine(folder.FullName, "Project 2026-01-01 (2).zip"), second);
				Assert.True(File.Exists(second));
				// Numbering counts up from "(2)" past every taken name.
				Assert.Equal(Path.Combine(folder.FullName, "Project 2026-01-01 (4).zip"), Path2.GetUniqueFilePath(folder, "Project 2026-01-01.zip"));
			}
			finally
			{
				folder.Delete(true);
			}
		}
	}
}
