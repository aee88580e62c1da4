using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.Garvetro.DataExchange;

namespace Garvetro.Tests.DataExchange
{
	// The full text of an article that a library serves in parts is downloaded and merged into one PDF.
	public class FullTextTests
	{
		static string Pdf(int width)
		{
			using (var document = new PdfDocument())
			using (var stream = new MemoryStream())
			{
				document.AddPage().Width = PdfSharp.Drawing.XUnit.FromPoint(width);
				document.Save(stream);
				return "base64:" + Convert.ToBase64String(stream.ToArray());
			}
		}

		[Fact]
		public void PartsAreDownloadedAndMergedInOrder()
		{
			var first = Pdf(200);
			var second = Pdf(300);
			using var library = new LocalServer(request => request.Url.AbsolutePath == "/part1.pdf" ? (200, first, null)
				: request.Url.AbsolutePath == "/part2.pdf" ? (200, second, null) : (200, "<html>Sign in</html>", null));
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
			var helper = new OpenUrlFullTextHelper();
			try
			{
				Assert.True(helper.DownloadPdf(new List<string> { library.Address + "/part1.pdf", library.Address + "/part2.pdf" }, path, CancellationToken.None, new OpenUrlResolveResultInfo()));
				using (var merged = PdfReader.Open(path, PdfDocumentOpenMode.Import))
					Assert.Equal(new[] { 200.0, 300.0 }, merged.Pages.Cast<PdfPage>().Select(page => page.Width.Point));

				// A landing page instead of the PDF is no full text, and one failed part fails the whole.
				File.Delete(path);
				Assert.False(helper.DownloadPdf(new List<string> { library.Address + "/part1.pdf", library.Address + "/login" }, path, CancellationToken.None, new OpenUrlResolveResultInfo()));
				Assert.False(File.Exists(path));
			}
			finally
			{
				File.Delete(path);
			}
		}

		// A landing page's relative citation_pdf_url is asked of the page's own server, port included.
		[Fact]
		public async System.Threading.Tasks.Task RelativePdfLinkOfALandingPageIsAskedOfItsServer()
		{
			using var library = new LocalServer((System.Net.HttpListenerContext context) =>
			{
				var pdf = context.Request.Url.AbsolutePath == "/article/1.pdf";
				context.Response.ContentType = pdf ? "application/pdf" : "text/html";
				var bytes = System.Text.Encoding.UTF8.GetBytes(pdf ? "%PDF-1.4" : "<html><head><meta name=\"citation_pdf_url\" content=\"/article/1.pdf\"></head></html>");
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			});

			var link = await new OpenUrlFullTextHelper().FindPdfLinkAsync(new OpenUrlResolveResultInfo { URL = library.Address + "/article/1" }, CancellationToken.None);

			Assert.Equal(library.Address + "/article/1.pdf", link);
		}
	}
}
