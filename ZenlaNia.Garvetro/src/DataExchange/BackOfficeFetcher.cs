/*
 * Sends the search terms of the current data-exchange property as a JSON query to the back-office
 * Fetch endpoint, whose base address comes from the BackOfficeUrl app setting. Before sending,
 * each term's text passes through the transformer's query substitutions. It returns a result set
 * holding the reported count, the session token and the cookie container used for the request. The
 * token from the last fetch is kept so that disposing the fetcher can call the Close endpoint, and
 * _sessionClosed stops that call from being sent twice. Cancellation and other failures make
 * FetchAsync return null, and failures other than cancellation are recorded to telemetry.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.Garvetro.Licensing;
using ZenlaNia.Collections;
using ZenlaNia.Resources;
using System.Net;

namespace ZenlaNia.Garvetro.DataExchange
{
    public sealed class BackOfficeFetcher : Fetcher,IDisposable
    {

				#region Fields;
        /// <summary>
        /// Stored as given by SetAuthentification; when a Transformer is set, FetchAsync replaces
        /// each non-empty credential with its EncryptWithoutPadding result.
        /// </summary>
        private string _username;
        private string _password;
        private string _group;
        /// <summary>
        /// Set before the close request is sent, so a second call returns at once even if the first
        /// request failed or is still running.
        /// </summary>
        private bool _sessionClosed;
        /// <summary>
        /// Token from the last successful fetch response; it is appended to the Close URL as the
        /// token query parameter.
        /// </summary>
        private string _token;
				#endregion

				#region Constructors:
        public BackOfficeFetcher(Transformer transformer) => Transformer = transformer;
				#endregion

				#region Properties;
        private GarvetroEngine Engine { get; set; }
				#endregion

				#region Methods;
        /// <summary>
        /// Sends one GET to the Close endpoint with a 5-second timeout and does not inspect the
        /// response; any exception, including a timeout, is recorded to telemetry instead of being
        /// thrown.
        /// </summary>
        private async Task CloseSessionAsync(CancellationToken cancellationToken)
        {
            if (_sessionClosed)
                return;
            try
            {
                // The flag is raised before the request, so a request that fails or is slow still
                // counts as a closed session.
                _sessionClosed = true;
                String url = $"{ConfigurationManager.AppSettings["BackOfficeUrl"]}/api/OnlineSearch/Close?token={_token}";
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
            }
        }

        /// <summary>
        /// Starts the session close without awaiting it, so base disposal goes ahead at once;
        /// CloseSessionAsync catches and logs its own request errors.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (IsDisposed)
                return;
            try
            {
                CloseSessionAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Warning);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the query from the search terms, posts it with optional account headers, stores
        /// the returned token and wraps count, token and cookies in a BackOfficeFetchResultSet.
        /// </summary>
        public override async Task<IFetchResultSet> FetchAsync(CancellationToken token)
        {
            if (Transformer!=null)
            {
                if(!String.IsNullOrEmpty(_password))
                    _password = CryptographyHelper.EncryptWithoutPadding(_password);
                if (!String.IsNullOrEmpty(_username))
                    _username = CryptographyHelper.EncryptWithoutPadding(_username);
                if (!String.IsNullOrEmpty(_group))
                    _group = CryptographyHelper.EncryptWithoutPadding(_group);
            }

            try
            {
                var onlineSearchTermQueryInfo = new OnlineSearchTermQueryInfo();
                onlineSearchTermQueryInfo.TransformerId = Transformer.Id.ToString();
                foreach (SearchTerm searchTerm in ((OnlineImportDataExchangeProperty)DataExchangeProperty).SearchTerms)
                {
                    var onlineSearchTermInfo = new OnlineSearchTermInfo();
                    onlineSearchTermInfo.BeginGroup = searchTerm.BeginGroup;
                    onlineSearchTermInfo.EndGroup = searchTerm.EndGroup;
                    onlineSearchTermInfo.Operator = (Int32) searchTerm.Operator;
                    onlineSearchTermInfo.SearchAttribute = (Int32) searchTerm.SearchAttributeType;
                    var queryText = searchTerm.Text;
                    // Substitutions run in list order on the same text, so each one sees the
                    // output of the previous one.
                    foreach (Substitution substitution in Transformer.OnlineImportSettings.QuerySettings.Substitutions)
                    {
                        substitution.DoReplace(ref queryText);
                    }
                    onlineSearchTermInfo.Text = queryText;
                    onlineSearchTermQueryInfo.SearchTerms.Add(onlineSearchTermInfo);
                }

                String url = $"{ConfigurationManager.AppSettings["BackOfficeUrl"]}/api/OnlineSearch/Fetch";

                // The container is created outside the handler's using block so that it outlives
                // this request and can be handed to the result set together with the token.
                var cookieContainer = new CookieContainer();
                using (var handler = new HttpClientHandler { CookieContainer = cookieContainer })
                using (var client = new HttpClient(handler))
                {
                    client.Timeout = TimeSpan.FromSeconds(20);
                    // When nobody is logged in, the request is sent without the ContactKey and
                    // AccountKey headers.
                    if(GarvetroAccount.IsLoggedIn)
                    {
                        try
                        {
                            client.DefaultRequestHeaders.Add("ContactKey", GarvetroAccount.ContactKey);
                            // Only account licenses that have a non-empty key and are both
                            // verified and valid contribute, and duplicate keys are dropped before
                            // they are passed to ToString with ";".
                            String licenses = GarvetroEngine.LicenseManager.Licenses.OfType<AccountLicense>()
                                .Where(lic=> !String.IsNullOrEmpty(lic.AccountKey) && lic.IsVerified && lic.IsValid)
                                .Select(lic => lic.AccountKey)
                                .Distinct()
                                .ToString(";");
                            client.DefaultRequestHeaders.Add("AccountKey",licenses);
                        }
                        catch (Exception ex)
                        {
                            // A failure while building the headers is logged and the request still
                            // goes out, with whatever headers were added before the failure.
                            Telemetry.TrackException(ex);
                        }
                    }

                    HttpResponseMessage response = await client.PostAsync(url, new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(onlineSearchTermQueryInfo), Encoding.UTF8, "application/json")).ConfigureAwait(true);
                    // A non-success status throws here, which lands in the general catch below and
                    // makes the method return null.
                    response.EnsureSuccessStatusCode();
                    
                    var onlineSearchResultSetInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<OnlineSearchResultSetInfo>(await response.Content.ReadAsStringAsync().ConfigureAwait(true));
                    // Kept for CloseSessionAsync; a later fetch overwrites it.
                    _token = onlineSearchResultSetInfo.Token;
                    return new BackOfficeFetchResultSet(onlineSearchResultSetInfo.Count, onlineSearchResultSetInfo.Token, cookieContainer);
                }
            }
            catch (TaskCanceledException)
            {
                // ignored - fetch request has been cancelled
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex, SeverityLevel.Warning);
            }
            // Reached only after a cancellation or a logged failure.
            return null;
        }

        /// <summary>
        /// Stores the credentials unencrypted; they are encrypted only later, inside FetchAsync.
        /// </summary>
        public void SetAuthentification(String user, String pass, String group)
        {
            _group = group;
            _username = user;
            _password = pass;
        }
				#endregion
    }
}
