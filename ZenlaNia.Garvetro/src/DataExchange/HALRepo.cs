/*
 * Turns HAL deposit URLs found among a reference's electronic locations into direct PDF links by
 * string rewriting alone, with no network request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.BackOffice;

namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// Full text repository for HAL (archives-ouvertes.fr).
    /// The PDF of a deposit is expected at `{landingPage}/document`.
    /// </summary>
    public class HALRepo : IFullTextRepository
    {
        public static bool Matches(string url)
        {
            if (string.IsNullOrEmpty(url)) return false;
            var lower = url.ToLowerInvariant();
            // Because the pattern includes a trailing slash, a bare host with no path does not
            // match.
            return lower.Contains("archives-ouvertes.fr/");
        }

        public static string GetPdfLink(string url)
        {
            if (!Matches(url)) return null;

            // Already points to the document
            if (url.EndsWith("/document")) return url;

            return url + "/document";
        }

        public string Name { get { return "HAL"; } }
        public int MaxDegreeOfParallelism { get { return -1; } }
        public bool IgnoreOpenAccessResults { get { return false; } }

        public void BeforeLookupStarts()
        {
        }

        /// <summary>
        /// Runs synchronously and wraps its answer in a completed task. The first matching location
        /// is used, and null is returned when none matches.
        /// </summary>
        public Task<OpenUrlResolveResultInfo> GetAsync(Reference reference, OpenUrlFullTextHelper helper, bool downloadPdf, CancellationToken token, IProgress<PercentageAndTextProgressInfo> progress)
        {
            foreach (var location in reference.Locations)
            {
                if (location.LocationType != LocationType.ElectronicAddress || location.Address == null) continue;

                var url = location.Address.OriginalString;
                if (!Matches(url)) continue;

                var pdfLink = GetPdfLink(url);
                if (!string.IsNullOrEmpty(pdfLink))
                {
                    return Task.FromResult(new OpenUrlResolveResultInfo
                    {
                        URL = pdfLink,
                        Source = FullTextProvider.HAL,
                        IsDirectPDFLink = true,
                    });
                }
            }

            return Task.FromResult<OpenUrlResolveResultInfo>(null);
        }
    }
}
