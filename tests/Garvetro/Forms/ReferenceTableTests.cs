using Xunit;
using ZenlaNia.Garvetro;

namespace Garvetro.Tests.Part001
{
	public class ReferenceTableTests
	{
		[Fact]
		public void LocationsColumnShowsTheLocationsAddresses()
		{
			using (var project = new Project())
			{
				var reference = project.References.Add(new Reference(project, ReferenceType.Book) { Title = "Der Zauberberg" });
				reference.Locations.Add(LocationType.ElectronicAddress, "https://example.org/zauberberg.pdf", string.Empty);
				reference.Locations.Add(LocationType.ElectronicAddress, "/tmp/zauberberg.pdf", string.Empty);

				// Locations are joined in the order they were added, with "; " between them.
				Assert.Equal("https://example.org/zauberberg.pdf; /tmp/zauberberg.pdf", new ReferenceTableDisplayCollection(project.References)[0].Locations);
			}
		}
	}
}
