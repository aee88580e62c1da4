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

namespace ZenlaNia.Garvetro.BackOffice
{
	/// <summary>
	/// The full-text lookup's rules: the providers whose addresses lead to a PDF (and how), and the
	/// blacklist of addresses that are never taken as full text.
	/// </summary>
	public class LookupFullTextInfo
	{
		public System.Collections.Generic.List<FulltextProviderBlacklistInfo> Providers { get; set; } = new System.Collections.Generic.List<FulltextProviderBlacklistInfo>();

		public System.Collections.Generic.List<FulltextProviderBlacklistInfo> Blacklist { get; set; } = new System.Collections.Generic.List<FulltextProviderBlacklistInfo>();
	}
}
