/*
 * Resolves ScienceDirect and Elsevier PII article URLs to PDF links for the full-text lookup.
 * GetAsync walks a reference's electronic locations and hands the first matching URL to
 * GetPdfLink. GetPdfLink asks the Elsevier content API whether it serves a PDF for the PII, and
 * otherwise scrapes the article page for its citation PDF URL.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.DataExchange
{
    public class ElsevierRepo : IFullTextRepository
    {
        public static bool Matches(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            var lower = url.ToLowerInvariant();
            // Matching is done on the lowercased URL, so case in the host and path does not
            // matter, while the PII is later taken from the original string.
            return Regex.IsMatch(lower, "sciencedirect.com/science/article/pii/|elsevier.com/retrieve/pii/");
        }

        public async Task<(string link, string pii)> GetPdfLink(string url)
        {
            if (!Matches(url)) return (null, null);

            // The PII must start with a capital S and ends at the next '&' or at the end of the
            // string. For '.../pii/S0001&x=1' it is 'S0001'.
            var pii = Regex.Match(url, @"/pii/(?<PII>S.+?)(&|$)").Groups["PII"].Value;
            if (await this.IsOpenAccessPdf(pii)) return (BuildApiUrl(pii), pii);

            // Fall back to scraping the landing page
            var websiteLink = await FetchViaWebsitePII(pii);
            // A page without a citation_pdf_url tag yields an empty string here, which falls
            // through to the null pair.
            if (!string.IsNullOrEmpty(websiteLink)) return (websiteLink, pii);

            return (null, null);
        }

        public static string BuildApiUrl(string pii)
        {
            return "https://api.elsevier.com/content/article/PII:" + pii + "?httpAccept=application/pdf";
        }

        public string Name { get { return "Elsevier"; } }
        public bool IgnoreOpenAccessResults { get { return false; } }
        public int MaxDegreeOfParallelism { get { return -1; } }

        public void BeforeLookupStarts()
        {
        }

        /// <summary>
        /// The first location whose URL gives a link wins, and later locations are not examined.
        /// </summary>
        public async Task<OpenUrlResolveResultInfo> GetAsync(Reference reference, OpenUrlFullTextHelper helper, bool downloadPdf, CancellationToken token, IProgress<PercentageAndTextProgressInfo> progress)
        {
            foreach (var location in reference.Locations)
            {
                if (location.LocationType != LocationType.ElectronicAddress || location.Address == null) continue;

                var url = location.Address.OriginalString;
                if (!Matches(url)) continue;

                (var pdfLink, var pii) = await GetPdfLink(url);
                if (!string.IsNullOrEmpty(pdfLink))
                {
                    return new OpenUrlResolveResultInfo
                    {
                        URL = pdfLink,
                        Source = FullTextProvider.ScienceDirect,
                        IsDirectPDFLink = true,
                    };
                }
            }

            return null;
        }

        private async Task<bool> IsOpenAccessPdf(string pii)
        {
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.GetAsync(BuildApiUrl(pii));
                // Only the response's media type is checked: a content type containing 'pdf' means
                // the API served the PDF itself.
                return response.Content.Headers.ContentType.MediaType.Contains("pdf");
            }
        }

        private async Task<string> FetchViaWebsitePII(string pii)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var response = await httpClient.GetAsync("https://www.sciencedirect.com/science/article/pii/" + pii);
                    var content = await response.Content.ReadAsStringAsync();
                    var link = Regex.Match(content, "citation_pdf_url.+?\"(?<URL>.+?)\"").Groups["URL"].Value;
                    // Download query parameters are appended only when the scraped link ends in
                    // 'pdf'. The link is returned as found either way.
                    if (link.EndsWith("pdf"))
                    {
                        link += "&download=true&isDTMRedir=true";
                    }
                    return link;
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
            return null;
        }
    }
}
