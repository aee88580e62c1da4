using System.IO;
using System.Linq;
using Xunit;
using ZenlaNia.Garvetro.Settings;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Part001
{
	public class RecentDocumentsTests
	{
		[Fact]
		public void DocumentsUsedAgainMoveToTheTopTheOldestDropOffAndTheListSurvivesTheSettingsFile()
		{
			var path = Path.Combine(Path.GetTempPath(), "s001mru-" + System.Guid.NewGuid().ToString("N"), "Shell.xml");
			var settings = ShellSettings.Load(path);
			var files = settings.General.FormatPublicationMruFiles;
			files.AddFile(@"/docs/thesis.rtf");
			files.AddMultiFile(new[] { "/docs/part1.odt", "/docs/part2.odt" });
			// The same path in other letter case replaces the earlier entry and moves it to the
			// top, keeping the newest spelling.
			files.AddFile(@"/DOCS/Thesis.rtf");

			// A multi-file entry shows only the file names, joined with "; ".
			Assert.Equal(new[] { "/DOCS/Thesis.rtf", "part1.odt; part2.odt" }, files.Select(file => file.ToString()));

			settings.Save();
			var read = ShellSettings.Load(path).General.FormatPublicationMruFiles;

			Assert.Equal("/DOCS/Thesis.rtf", ((MruSingleFile)read.First()).FileName);
			Assert.Equal(new[] { "/docs/part1.odt", "/docs/part2.odt" }, ((MruMultiFile)read.Last()).Select(file => file.FileName));

			// Adding MaxCount new files pushes out every older entry. The count is capped, and the
			// newest file comes first. The expected "draft9" holds while MaxCount is 10.
			for (var i = 0; i < MruFileCollection.MaxCount; i++)
				read.AddFile("/docs/draft" + i + ".rtf");

			Assert.Equal(MruFileCollection.MaxCount, read.Count);
			Assert.Equal("/docs/draft9.rtf", read.First().ToString());
		}
	}
}
