using System.Windows.Forms;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Composition;
using ZenlaNia.Garvetro.Shell;

namespace Garvetro.Tests.Dialogs
{
	public class ComposerDataObjectTests
	{
		[Fact]
		public void GivesTheReferencesAsFormattedBibliographyEntriesWhenAskedForTextOrRtf()
		{
			Garvetro.Tests.Shell.ShellTest.OnUiThread(() =>
			{
				var project = new Project { Name = "Thesis" };
				var mann = new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg", Date = "1924" };
				mann.Authors.Add(new Person(project, "Mann"));
				var fontane = new Reference(project, ReferenceType.Book) { Title = "Effi Briest" };
				var composer = new ReferenceCollectionComposer(new[] { mann, fontane });
				var data = new ComposerDataObject(composer);

				Assert.Contains(DataFormats.Rtf, data.GetFormats());
				Assert.True(data.GetDataPresent(DataFormats.UnicodeText));
				Assert.Equal("Mann (1924): Der Zauberberg.\r\n(n.d.): Effi Briest.", data.GetData(DataFormats.UnicodeText));
				var rtf = (string)data.GetData(DataFormats.Rtf);
				Assert.StartsWith(@"{\rtf1", rtf);
				Assert.Contains(@"\i Der Zauberberg}", rtf);
				// Composed without grouping; a request for "ReferenceCollection" gives the composer itself.
				Assert.True(composer.SuppressGrouping);
				Assert.Same(composer, data.GetData("ReferenceCollection"));
			});
		}
	}
}
