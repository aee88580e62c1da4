/*
 * Runs a search against an Aleph catalogue web interface and returns a result set that later
 * downloads single records. FetchAsync builds a find-c query URL from the server address, an
 * optional local base and Query, reads the HTML reply, and extracts the hit count with the record
 * layout's count pattern or a built-in multilingual fallback. When no count is found but the page
 * carries a PDS sign-on marker, it takes the URL given after "&url=" in the page, requests it with
 * the same cookie container and reads the count again. The session id found in the last page read
 * and the cookies go to AlephResultSet, which builds its export URLs from the session id.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;

namespace ZenlaNia.Garvetro.DataExchange
{
    internal sealed class AlephFetcher : Fetcher
    {
        #region Variables

        /// <summary>
        /// Cookie container for this fetcher instance, created on first use by Cookies and shared
        /// by both requests of a fetch.
        /// </summary>
        private         CookieContainer _cookies;

        #endregion

        #region Constructors

        public AlephFetcher()
        {

        }

        #endregion

        #region Properties

        private CookieContainer Cookies
        {
            get
            {
                // Lazy creation means repeated fetches on the same instance reuse one container,
                // so cookies set by an earlier search are sent again with later ones.
                if (_cookies == null) _cookies = new CookieContainer();
                return _cookies;
            }
        }

        #endregion

        #region Methods

        public override async Task<IFetchResultSet> FetchAsync(CancellationToken token)
        {
            try
            {
                string url;

                // Without a database name the local_base parameter is left out of the URL entirely
                // rather than sent empty.
                if (string.IsNullOrEmpty(Transformer.OnlineImportSettings.DatabaseName))
                    url = string.Format("{0}/F/?func=find-c&ccl_term={1}", Transformer.OnlineImportSettings.ServerAddress, Query);
                else
                    url = string.Format("{0}/F/?func=find-c&local_base={1}&ccl_term={2}", Transformer.OnlineImportSettings.ServerAddress, Transformer.OnlineImportSettings.DatabaseName, Query);

                // Strips every double quote from the whole URL, including any inside the query
                // term itself.
                url = url.Replace("\"", string.Empty); // Remove quotation marks

                // Logs the final URL as an information trace before the request is sent.
                Telemetry.TrackTrace("AlephRequest",
                    SeverityLevel.Information,
                    ("Url", url)
                );

                Int32 count = 0;
                var content = string.Empty;
                // A local reference keeps one container for the first request and for a possible
                // sign-on follow-up, so cookies set by the first reply go out with the second.
                var cookies = Cookies;

                var request = HttpWebRequestEx.Create(url);
                request.CookieContainer = cookies;
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

                // GetResponse runs synchronously; only reading the body is awaited.
                using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                    content = await reader.ReadToEndAsync();

                var resultsCountLayout = Transformer.RecordLayout.ResultsCountLayout;
                // The fallback covers Spanish, English and German result-list phrasing, and each
                // alternative captures the total in the named group COUNT; for example "Records 1
                // - 10 of 245" yields 245.
                if (string.IsNullOrEmpty(resultsCountLayout))
                    resultsCountLayout = @"Resultado.+?\d.+?de.+?(?<COUNT>\d+)|Registro.+?\d.+?de.+?(?<COUNT>\d+)|Records.+?\d.+?-.+?\d.+?of.+?(?<COUNT>\d+)|Treffer.+?\d.+?von.+?(?<COUNT>\d+)|Treffer.+?\d.+?-.+?\d.+?von.+?(?<COUNT>\d+)|Titel.+?\d.+?-.+?\d.+?von.+?(?<COUNT>\d+)|Satz.+?\d.+?von.+?(?<COUNT>\d+)|Satz.+?\d.+?-.+?\d.+?von.+?(?<COUNT>\d+)|Ergebnisliste:.+?1.+?\/\s+(?<COUNT>\d+)|Titel.+?1\s+\/\s+(?<COUNT>1)";

                // When nothing matches, the COUNT group value is an empty string, which sends
                // control to the sign-on check below.
                var s = Regex.Match(content, resultsCountLayout, RegexOptions.IgnoreCase).Groups["COUNT"].Value;

                if (s.Length > 0)
                {
                    count = Convert.ToInt32(s);
                } // Some Aleph systems use PDS for User Identification
                else if (content.IndexOf("SSOPds") != -1 || content.IndexOf("pds-sso") != -1 || content.IndexOf("PDS SSO") != -1)
                {
                    var httpAddress = Transformer.OnlineImportSettings.ServerAddress.Replace("http", "(http|https)");
                    // Captures the text after "&url=" up to the next single or double quote;
                    // without such a link url becomes empty.
                    url = Regex.Match(content, "&url=(?<URL>" + httpAddress + ".+?)('|\")").Groups["URL"].Value;
                    
                    request = HttpWebRequestEx.Create(url);
                    request.CookieContainer = cookies;
                    request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";
                    
                    using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                        content = await reader.ReadToEndAsync();

                    // If the follow-up page has no count either, count stays 0.
                    s = Regex.Match(content, resultsCountLayout, RegexOptions.IgnoreCase).Groups["COUNT"].Value;
                    if (s.Length > 0)
                        count = Convert.ToInt32(s);
                }

                // The session id is the path segment between "/F/" and "?func" in the last page
                // read, e.g. "/F/ABC123?func=full" gives "ABC123"; it is empty when no such link
                // appears.
                var match = Regex.Match(content, @"/F/(?<SESSIONID>.+?)\?func");
                var sessionId = match.Groups["SESSIONID"].Value;
                
                return new AlephResultSet(cookies, Transformer, count, sessionId);
            }
            catch (WebException e)
            {
                // Connection, timeout and name resolution failures are wrapped in a generic
                // "Connection failed" exception with the original as inner exception; other web
                // errors are rethrown unchanged.
                if (e.Status == WebExceptionStatus.ConnectFailure || e.Status == WebExceptionStatus.Timeout || e.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    throw new Exception("Connection failed", e);
                }
                else
                {
                    throw;
                }
            }
        }

        #endregion
    }
}
