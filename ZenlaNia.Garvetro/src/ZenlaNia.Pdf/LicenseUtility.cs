// Plain stand-in for the licence hand-over to the outside PDF libraries, which are not served here
// and are not rebuilt. No licence or key ships: the key is null and there is nothing to register.
namespace ZenlaNia.Pdf
{
	public static class LicenseUtility
	{
		/// <summary>The licence key of the HTML-to-PDF converter; none ships.</summary>
		public static string ProductLicenseKey => null;

		/// <summary>Registers the PDF libraries' licences; with no library and no licence here it has nothing to do.</summary>
		public static void D214981Fae84Af489Aa7Bf3Dc17F500()
		{
		}
	}
}
