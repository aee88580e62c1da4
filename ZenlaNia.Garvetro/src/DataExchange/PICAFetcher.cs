/*
 * Runs a search on a PICA catalogue and returns a result set that downloads single records.
 * FetchAsync builds a search command URL whose form depends on whether a database name is set and
 * on whether the search has one term or several, rewriting single-term queries to unnumbered
 * parameter names. From the reply it reads the hit count, then the SET and TTL values and, when
 * the query settings require it, the SID. These and the cookie container go to PICAResultSet,
 * which places them in every download URL.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
    internal sealed class PICAFetcher : Fetcher
    {
        #region Constructors

        public PICAFetcher()
        {

        }

        #endregion
        #region Methods

        public override async Task<IFetchResultSet> FetchAsync(CancellationToken token)
        {
            try
            {
                // A new cookie container for each fetch, so no cookies carry over between
                // searches; the result set reuses it for its downloads.
                var cookies = new CookieContainer();

                var firstPageRequest = HttpWebRequestEx.Create($"{Transformer.OnlineImportSettings.ServerAddress}/DB={Transformer.OnlineImportSettings.DatabaseName}/");
                firstPageRequest.CookieContainer = cookies;
                firstPageRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

                var url = string.Empty;

                if (string.IsNullOrEmpty(Transformer.OnlineImportSettings.DatabaseName))
                {
                    // The cast throws InvalidCastException if DataExchangeProperty is not an
                    // OnlineImportDataExchangeProperty.
                    if (((OnlineImportDataExchangeProperty)DataExchangeProperty).SearchTerms.Count == 1) // One Term Search
                    {
                        // For a single term the per-term action is dropped and index and term
                        // names lose their 0 suffix, e.g. "&ACT0=SRCH&IKT0=4&TRM0=x" becomes
                        // "&IKT=4&TRM=x"; Query itself is overwritten, so later reads of it see
                        // the rewritten text.
                        Query = Query.Replace("&ACT0=SRCH", string.Empty);
                        Query = Query.Replace("&IKT0", "&IKT");
                        Query = Query.Replace("&TRM0", "&TRM");
                        url   = string.Format("{0}/CMD?ACT=SRCHA{1}", Transformer.OnlineImportSettings.ServerAddress, Query);
                    }
                    else // Multiple Term Search
                    {
                        // Multi-term searches keep the numbered parameters; Query is appended
                        // right after MATCSET=Y, so it has to begin with its own "&".
                        url = string.Format("{0}/CMD?ACT=SRCHM&MATCFILTER=Y&MATCSET=Y{1}",
                                            Transformer.OnlineImportSettings.ServerAddress, 
                                            Query);
                    }
                }
                else
                {
                    // Same two cases as above, with "/DB=name" placed between the server address
                    // and "/CMD".
                    if (((OnlineImportDataExchangeProperty)DataExchangeProperty).SearchTerms.Count == 1) // One Term Search
                    {
                        Query = Query.Replace("&ACT0=SRCH", string.Empty);
                        Query = Query.Replace("&IKT0", "&IKT");
                        Query = Query.Replace("&TRM0", "&TRM");
                        url   = string.Format("{0}/DB={1}/CMD?ACT=SRCHA{2}", Transformer.OnlineImportSettings.ServerAddress, Transformer.OnlineImportSettings.DatabaseName, Query);
                    }
                    else // Multiple Term Search
                    {
                        url = string.Format("{0}/DB={1}/CMD?ACT=SRCHM&MATCFILTER=Y&MATCSET=Y{2}",
                                            Transformer.OnlineImportSettings.ServerAddress, 
                                            Transformer.OnlineImportSettings.DatabaseName, 
                                            Query);
                    }
                }

                var request = HttpWebRequestEx.Create(url);
                request.CookieContainer = cookies;
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";

                Int32 count = 0;

                var  @set   = string.Empty;
                var  ttl    = string.Empty;
                var  sid    = string.Empty;
                var  text   = String.Empty;

                // GetResponse runs synchronously; only reading the body is awaited.
                using(var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    text = await reader.ReadToEndAsync();
                }

                var resultsCountLayout = Transformer.RecordLayout.ResultsCountLayout;
                // The fallback accepts either a German "N Treffer." phrase or a HITS=N value
                // anywhere in the page.
                if (string.IsNullOrEmpty(resultsCountLayout))
                    resultsCountLayout = @"(?<COUNT>\d+)\sTreffer\.|HITS=(?<COUNT>\d+)";

                // Without a match, count stays 0 and SET, TTL and SID stay empty, yet a result set
                // is still returned.
                if (Regex.IsMatch(text, resultsCountLayout, RegexOptions.IgnoreCase | RegexOptions.Multiline))
                {
                    var s       = Regex.Match(text, resultsCountLayout, RegexOptions.IgnoreCase | RegexOptions.Multiline).Groups["COUNT"].Value;
                    // Only the first digit run of the capture is converted, so a custom layout
                    // whose COUNT group captures "approx. 57" still yields 57.
                    count       = Convert.ToInt32(Regex.Match(s, @"\d+").Value);
                    // SET and TTL are the first "SET=" and "TTL=" values up to the next slash,
                    // matched in any case; ".../SET=3/TTL=1/..." gives "3" and "1".
                    @set        = Regex.Match(text, @"SET=(?<SET>.+?)/", RegexOptions.IgnoreCase).Groups["SET"].Value;
                    ttl         = Regex.Match(text, @"TTL=(?<TTL>.+?)/", RegexOptions.IgnoreCase).Groups["TTL"].Value;

                    // SID is read only when the settings ask for it; otherwise it stays empty and
                    // PICAResultSet leaves it out of its URLs.
                    if (Transformer.OnlineImportSettings.QuerySettings.RecordRequireSid)
                        sid     = Regex.Match(text, @"SID=(?<SID>.+?)/", RegexOptions.IgnoreCase).Groups["SID"].Value;
                }

                return new PICAResultSet(cookies, Transformer, count, @set, ttl, sid);
            }
            catch(WebException e)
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
