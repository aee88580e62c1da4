// Plain stand-in for the loader of the outside PDF engine, which is not served here and is not
// rebuilt. The engine's static field calls Instance() once; nothing is loaded.
namespace ZenlaNia.Garvetro
{
	internal sealed class PDFNetLoader
	{
		static readonly PDFNetLoader _instance = new PDFNetLoader();

		PDFNetLoader()
		{
		}

		public static PDFNetLoader Instance() => _instance;
	}
}
