/*
 * Runs a search on a SunRise or TouchPoint catalogue and returns a result set that exports single
 * records. FetchAsync sends the query to start.do, passing the database name as View for
 * TouchPoint and as Login otherwise. For SunRise35 and TouchPoint it then loads a separate hit
 * list page with the same cookies, and the count is read from whichever page was loaded last,
 * using the record layout's pattern or a built-in fallback. The cookie container, encoding and
 * server address go to SunriseResultSet, which sends those cookies with each export. MatchDbType
 * tells which database types this fetcher serves.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.DataExchange
{
    internal sealed class SunRiseFetcher : Fetcher
    {
        #region Variables

        /// <summary>
        /// Lazily created and kept for the fetcher's lifetime; the same container goes to every
        /// result set this instance returns, so repeated searches share cookies.
        /// </summary>
        private CookieContainer _cookies;

        #endregion

        #region Constructors

        public SunRiseFetcher()
        {

        }

        #endregion

        #region Properties

        private CookieContainer Cookies
        {
            get
            {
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
                Int32 count = 0;
                // The code page is resolved before any request; a bad value throws an exception
                // that is not a WebException, so it passes the catch below unchanged.
                var encoding = Encoding.GetEncoding(Convert.ToInt32(this.Transformer.RecordLayout.Encoding));
                string url;

                if (!string.IsNullOrEmpty(this.Transformer.OnlineImportSettings.DatabaseName))
                {
                    // ServerAddress is joined directly to "start.do", so it has to end with a
                    // slash for the path to be valid.
                    if (Transformer.OnlineImportSettings.DatabaseType == "TouchPoint")
                        url = string.Format("{0}start.do?View={1}&Query={2}", this.Transformer.OnlineImportSettings.ServerAddress, this.Transformer.OnlineImportSettings.DatabaseName, Query);
                    else
                        url = string.Format("{0}start.do?Login={1}&Query={2}", this.Transformer.OnlineImportSettings.ServerAddress, this.Transformer.OnlineImportSettings.DatabaseName, Query);
                }
                else
                {
                    url = string.Format("{0}start.do?Query={1}", this.Transformer.OnlineImportSettings.ServerAddress, Query);
                }

                var request = HttpWebRequestEx.Create(url);
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/44.0.2403.30 Safari/537.36";
                request.CookieContainer = this.Cookies;
                var content = string.Empty;

                // The start page is decoded with the layout's code page; its body is used for
                // counting only when no follow-up page replaces it below.
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), encoding))
                    content = await reader.ReadToEndAsync();

                // For SunRise35 the hit list is a separate page loaded with the same cookies, and
                // its body replaces the start page before counting.
                if (Transformer.OnlineImportSettings.DatabaseType == "SunRise35")
                {
                    request = HttpWebRequestEx.Create(Transformer.OnlineImportSettings.ServerAddress + "jsp/result/hitlistResult.jsp");
                    request.CookieContainer = Cookies;
                    using (var reader = new StreamReader(request.GetResponse().GetResponseStream(), encoding))
                        content = await reader.ReadToEndAsync();
                }

                if (Transformer.OnlineImportSettings.DatabaseType == "TouchPoint")
                {
                    // TouchPoint likewise loads the first hit list (hitlistindex=0) and counts
                    // from it.
                    request = HttpWebRequestEx.Create(Transformer.OnlineImportSettings.ServerAddress + "speedHitList.do?hitlistindex=0");
                    request.CookieContainer = Cookies;
                    using (var reader = new StreamReader(request.GetResponse().GetResponseStream(), encoding))
                        content = await reader.ReadToEndAsync();
                }

                var resultsCountLayout = Transformer.RecordLayout.ResultsCountLayout;
                // The fallback is case-sensitive, unlike the Aleph and PICA lookups; "Treffer
                // (245)" matches the first alternative and gives "245", "Treffer: 245" the last.
                if (string.IsNullOrEmpty(resultsCountLayout))
                    resultsCountLayout = @"Treffer.+\((?<COUNT>.+?)\)|\((?<COUNT>.*1.*?)\.*1\)|Treffer: (?<COUNT>\d+)";

                if (!string.IsNullOrEmpty(content) && Regex.IsMatch(content, resultsCountLayout, System.Text.RegularExpressions.RegexOptions.Multiline))
                {
                    var s = Regex.Match(content, resultsCountLayout, System.Text.RegularExpressions.RegexOptions.Multiline).Groups["COUNT"].Value;
                    // Whitespace is removed and then only the first digit run is converted, so a
                    // capture of "1 234" becomes 1234.
                    s = Regex.Replace(s, @"\s", string.Empty);
                    if (s.Length > 0)
                    {
                        s = Regex.Match(s, @"\d+").Value;
                        count = Convert.ToInt32(s);
                    }
                }

                // The Cookies property returns the same container used by the requests above.
                return new SunriseResultSet(Cookies, count, encoding, this.Transformer.OnlineImportSettings.ServerAddress);
            }
            catch (WebException e)
            {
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

        /// <summary>
        /// True only for the exact, case-sensitive type names SunRise35, SunRise37 and TouchPoint;
        /// "Aleph", null and any other value give false.
        /// </summary>
        internal static Boolean MatchDbType(Transformer transformer)
        {
            switch (transformer.OnlineImportSettings.DatabaseType)
            {
                case "SunRise35":
                case "SunRise37":
                case "TouchPoint":
                    return true;
                case "Aleph":
                default:
                    break;
            }

            return false;
        }

        #endregion
    }
}
