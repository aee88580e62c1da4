using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// Where the full text of a reference was found: the address, which provider gave it, whether
	/// it is the PDF itself or a page that links to it (found by the pattern), and whether that
	/// page embeds the PDF.
	/// </summary>
	public class OpenUrlResolveResultInfo
	{
		public string URL { get; set; }

		public FullTextProvider Source { get; set; }

		public bool IsDirectPDFLink { get; set; }

		public string DownloadLinkPattern { get; set; }

		public bool EmbeddedPdf { get; set; }
	}

	/// <summary>
	/// A full-text provider's rule: addresses matching UrlPattern are rewritten by UrlReplacement
	/// and lead directly to the PDF, or to a page where DownloadLinkPattern finds it.
	/// </summary>
	public class FulltextProviderBlacklistInfo
	{
		public string Name { get; set; }

		public string UrlPattern { get; set; }

		public string UrlReplacement { get; set; }

		public bool IsDirectLink { get; set; }

		public string DownloadLinkPattern { get; set; }

		public bool EmbeddedPdf { get; set; }
	}
}
