using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;
using ZenlaNia.Garvetro.Settings;

namespace Garvetro.Tests.Part001
{
	public class RecentDocumentsTests
	{
		public class Holder
		{
			public MruFileCollection Files { get; set; } = new MruFileCollection();
		}

		[Fact]
		public void DocumentsUsedAgainMoveToTheTopTheOldestDropOffAndTheListSurvivesTheSettingsFile()
		{
			var holder = new Holder();
			holder.Files.AddFile(@"/docs/thesis.rtf");
			holder.Files.AddMultiFile(new[] { "/docs/part1.odt", "/docs/part2.odt" });
			holder.Files.AddFile(@"/DOCS/Thesis.rtf");

			Assert.Equal(new[] { "/DOCS/Thesis.rtf", "part1.odt; part2.odt" }, holder.Files.Select(file => file.ToString()));

			var serializer = new XmlSerializer(typeof(Holder));
			var writer = new StringWriter();
			serializer.Serialize(writer, holder);
			var read = (Holder)serializer.Deserialize(new StringReader(writer.ToString()));

			Assert.Equal("/DOCS/Thesis.rtf", ((MruSingleFile)read.Files.First()).FileName);
			Assert.Equal(new[] { "/docs/part1.odt", "/docs/part2.odt" }, ((MruMultiFile)read.Files.Last()).Select(file => file.FileName));

			for (var i = 0; i < MruFileCollection.MaxCount; i++)
				read.Files.AddFile("/docs/draft" + i + ".rtf");

			Assert.Equal(MruFileCollection.MaxCount, read.Files.Count);
			Assert.Equal("/docs/draft9.rtf", read.Files.First().ToString());
		}
	}
}
